/*
 * Defines the trace message types for an SMBus block read and a block write-read process call.
 * Each Clone builds a new instance, copies the command code and PEC flag, and duplicates the name
 * and byte lists; Type reports the matching MessageType tag.
 */
using System;

namespace brabevex.I2cApi.DotNet
{
    public sealed class SmbTracerMessageBlockRead : SmbTracerMessageCmdBlock
    {
        
        public override object Clone()
        {
            SmbTracerMessageBlockRead ret = new SmbTracerMessageBlockRead();

            ret.command = base.command;
            // String.Clone returns the same reference, which is harmless because strings are
            // immutable; a null name throws here.
            ret.command_name = base.command_name.Clone() as string;
            ret.pec = base.pec;
            // Unlike the write-read message, this class keeps its bytes in the inherited data
            // list.
            ret.data = (ArrayListByte)(base.data.Clone());

            return ret;
        }

        public override SmbTracerMessage.MessageType Type
        {
            get
            {
                return SmbTracerMessage.MessageType.BLOCK_READ;
            }
        }
    }
    public sealed class SmbTracerMessageBlockWriteRead : SmbTracerMessageCmd
    {
        /// <summary>
        /// The written block, followed by the block the device returned.
        /// </summary>
        public ArrayListByte data = new ArrayListByte();
        public ArrayListByte data_result = new ArrayListByte();

        public override object Clone()
        {
            SmbTracerMessageBlockWriteRead ret;
            ret = new SmbTracerMessageBlockWriteRead();

            ret.command = base.command;
            ret.command_name = base.command_name.Clone() as string;
            ret.pec = base.pec;
            // Both lists are cloned separately.
            ret.data = (ArrayListByte)(this.data.Clone());
            ret.data_result = (ArrayListByte)(this.data_result.Clone());

            return ret;
        }

        public override SmbTracerMessage.MessageType Type
        {
            get
            {
                return SmbTracerMessage.MessageType.BLOCK_WRITE_READ_PROCESS_CALL;
            }
        }
    }
}
