using System;
using System.Windows.Forms;
using System.Drawing;

namespace brabevex.I2cApi.DotNet {
    /// <summary>
    /// Helper class for writing SMBus packets to a RichTextBox in a nice way as
    /// deemed necessary for knowledge management in the world of plug-ins.
    /// </summary>
    public sealed partial class PlugInFormatter {
        RichTextBox m_result;
        Font m_std_font;
        Font m_bold_font;

        /// <summary>
        /// Keeps the box's current font as the normal style and derives a bold variant of it, so
        /// both share one family and size.
        /// </summary>
        public PlugInFormatter(RichTextBox result) {
            m_result = result;
            m_std_font = result.Font;
            m_bold_font = new Font(m_std_font, FontStyle.Bold);
        }

        public void OutputValueAsBits(SmbTracerMessageCmdWord msg, byte bit_start, byte bit_stop, String name) {
            OutputValueAsBits(msg, bit_start, bit_stop, name, null);
        }
        public void OutputValueAsBits(SmbTracerMessageCmdByte msg, byte bit_start, byte bit_stop, String name) {
            OutputValueAsBits(msg, bit_start, bit_stop, name, null);
        }

        /// <summary>
        /// Writes the name in the bold font and, in the standard font, the bits bit_stop down to
        /// bit_start of the data word and the description when it is not null, then ends the line.
        /// </summary>
        public void OutputValueAsBits(SmbTracerMessageCmdWord msg, byte bit_start, byte bit_stop, String name, String description) {
            OutputBits(name, Word2BitString(msg.data_word, bit_start, bit_stop), description);
        }
        /// <summary>
        /// Same as the word form, for the data byte.
        /// </summary>
        public void OutputValueAsBits(SmbTracerMessageCmdByte msg, byte bit_start, byte bit_stop, String name, String description) {
            OutputBits(name, Byte2BitString(msg.data_byte, bit_start, bit_stop), description);
        }

        private void OutputBits(String name, String bits, String description) {
            Output(name, m_bold_font);
            String text = ": " + bits;
            if (description != null) text += " " + description;
            Output(text + "\n", m_std_font);
        }

        /// <summary>
        /// Appends the text at the end of the box in the given font.
        /// </summary>
        private void Output(String text, Font font) {
            int start = m_result.TextLength;
            m_result.AppendText(text);
            m_result.Select(start, m_result.TextLength - start);
            m_result.SelectionFont = font;
        }

        /// <summary>
        /// Bits are emitted from bit_stop down to bit_start, most significant first; for data 0x05,
        /// start 0, stop 3 the result is "0101". If bit_start is greater than bit_stop the string
        /// is empty.
        /// </summary>
        private String Byte2BitString(byte data, byte bit_start, byte bit_stop) {
            String ret = "";
            UInt32 mask;
            for (int i = bit_stop; i >= bit_start; --i) {
                mask = (UInt32)1 << i;
                if ((mask & data) == 0) ret += "0"; else ret += "1";
            }
            return ret;
        }
        /// <summary>
        /// Same as Byte2BitString but for 16-bit values; for data 0x0100, start 7, stop 8 the
        /// result is "10".
        /// </summary>
        private String Word2BitString(UInt16 data, byte bit_start, byte bit_stop) {
            String ret = "";
            UInt32 mask;
            for (int i = bit_stop; i >= bit_start; --i) {
                mask = (UInt32)1 << i;
                if ((mask & data) == 0) ret += "0"; else ret += "1";
            }
            return ret;
        }
    } /* class */
} /* namespace */
