using System;

namespace brabevex.I2cApi.DotNet
{
    /// <summary>
    /// This class contains the properties of a SMBus message.
    /// </summary>    
    public abstract partial class SmbTracerMessage : System.ICloneable
    {
        /// <summary>
        /// The SMBus protocol a message was interpreted as.
        /// </summary>
        public enum MessageType
        {
            QUICK_COMMAND,
            SEND_BYTE,
            RECEIVE_BYTE,
            WRITE_BYTE,
            READ_BYTE,
            WRITE_WORD,
            READ_WORD,
            PROCESS_CALL,
            BLOCK_WRITE,
            BLOCK_READ,
            BLOCK_WRITE_READ_PROCESS_CALL
        }

        /// <summary>
        /// State of the packet error code byte at the end of the message.
        /// </summary>
        public enum Pec
        {
            PEC_NOT_AVAILABLE,
            PEC_NACK,
            PEC_CHECKSUM_ERROR,
            PEC_OK
        }

        public Pec pec;

        /// <summary>
        /// Prevent instantiation.
        /// </summary>
        public SmbTracerMessage() { }

        /// <summary>
        /// Clone method.
        /// </summary>
        public abstract System.Object Clone();

        /// <summary>
        /// Gets the message type.
        /// </summary>
        public abstract MessageType Type { get; }
    }

    /// <summary>
    /// Base of the SMBus messages that carry one data byte and no command.
    /// </summary>
    public abstract class SmbTracerMessageByte : SmbTracerMessage
    {
        public byte data_byte;
    }

    /// <summary>
    /// Base of the SMBus messages that start with a command byte.
    /// </summary>
    public abstract class SmbTracerMessageCmd : SmbTracerMessage
    {
        public byte command;
        /// <summary>
        /// Name of the command from the parser's map; null when it has none.
        /// </summary>
        public String command_name;
    }

    /// <summary>
    /// Base of the SMBus messages with a command and one data byte.
    /// </summary>
    public abstract class SmbTracerMessageCmdByte : SmbTracerMessageCmd
    {
        public byte data_byte;
    }

    /// <summary>
    /// Base of the SMBus messages with a command and one data word.
    /// </summary>
    public abstract class SmbTracerMessageCmdWord : SmbTracerMessageCmd
    {
        public UInt16 data_word;
    }

    /// <summary>
    /// Base of the SMBus messages with a command and a data block.
    /// </summary>
    public abstract class SmbTracerMessageCmdBlock : SmbTracerMessageCmd
    {
        public ArrayListByte data = new ArrayListByte();
    }

    /// <summary>
    /// DataContainer for SMBus Quck Command message.
    /// </summary>
    public sealed partial class SmbTracerMessageQuickCommand : SmbTracerMessage
    {
        /// <summary>
        /// True when the direction bit of the address byte is write.
        /// </summary>
        public bool tx_direction;

        /// <summary>
        /// Clone method.
        /// </summary>
        public sealed override System.Object Clone()
        {
            SmbTracerMessageQuickCommand clone = new SmbTracerMessageQuickCommand();
            // A quick command has no command or data field, so only the PEC and direction are
            // copied.
            clone.pec = this.pec;
            clone.tx_direction = this.tx_direction;
            return clone;
        }

        /// <summary>
        /// Gets the message type.
        /// </summary>
        public sealed override MessageType Type
        {
            get { return MessageType.QUICK_COMMAND; }
        }
    }

    /// <summary>
    /// DataContainer for SMBus Byte Send message.
    /// </summary>
    public sealed class SmbTracerMessageSendByte : SmbTracerMessageByte
    {
        /// <summary>
        /// Clone method.
        /// </summary>
        public sealed override System.Object Clone()
        {
            SmbTracerMessageSendByte clone = new SmbTracerMessageSendByte();
            clone.pec = this.pec;            
            clone.data_byte = this.data_byte;
            return clone;
        }

        /// <summary>
        /// Gets the message type.
        /// </summary>
        public sealed override MessageType Type
        {
            get { return MessageType.SEND_BYTE; }
        }
    }

    /// <summary>
    /// DataContainer for SMBus Byte Receive message.
    /// </summary>
    public sealed class SmbTracerMessageReceiveByte : SmbTracerMessageByte
    {
        /// <summary>
        /// Clone method.
        /// </summary>
        public sealed override System.Object Clone()
        {
            SmbTracerMessageReceiveByte clone = new SmbTracerMessageReceiveByte();
            clone.pec = this.pec;            
            clone.data_byte = this.data_byte;
            return clone;
        }

        /// <summary>
        /// Gets the message type.
        /// </summary>
        public sealed override MessageType Type
        {
            get { return MessageType.RECEIVE_BYTE; }
        }
    }

    /// <summary>
    /// DataContainer for SMBus Byte Write message.  
    /// </summary>    
    public sealed class SmbTracerMessageWriteByte : SmbTracerMessageCmdByte
    {
        /// <summary>
        /// Clone method.
        /// </summary>
        public sealed override System.Object Clone()
        {
            SmbTracerMessageWriteByte clone = new SmbTracerMessageWriteByte();
            clone.command = this.command;
            // The command name is copied together with the raw command byte. This throws if
            // command_name is null.
            clone.command_name = this.command_name.Clone() as string;
            clone.pec = this.pec;            
            clone.data_byte = this.data_byte;
            return clone;
        }

        /// <summary>
        /// Gets the message type.
        /// </summary>
        public sealed override MessageType Type
        {
            get { return MessageType.WRITE_BYTE; }
        }
    }

    /// <summary>
    /// DataContainer for SMBus Byte Read message.
    /// </summary>
    public sealed class SmbTracerMessageReadByte : SmbTracerMessageCmdByte
    {
        /// <summary>
        /// Clone method.
        /// </summary>
        public sealed override System.Object Clone()
        {
            SmbTracerMessageReadByte clone = new SmbTracerMessageReadByte();
            clone.command = this.command;
            clone.command_name = this.command_name.Clone() as string;
            clone.pec = this.pec;            
            clone.data_byte = this.data_byte;
            return clone;
        }

        /// <summary>
        /// Gets the message type.
        /// </summary>
        public sealed override MessageType Type
        {
            get { return MessageType.READ_BYTE; }
        }
    }

    /// <summary>
    /// DataContainer for SMBus Word Write message.
    /// </summary>
    public sealed class SmbTracerMessageWriteWord : SmbTracerMessageCmdWord
    {
        /// <summary>
        /// Clone method.
        /// </summary>
        public sealed override System.Object Clone()
        {
            SmbTracerMessageWriteWord clone = new SmbTracerMessageWriteWord();
            clone.command = this.command;
            clone.command_name = this.command_name.Clone() as string;
            clone.pec = this.pec;            
            clone.data_word = this.data_word;
            return clone;
        }

        /// <summary>
        /// Gets the message type.
        /// </summary>
        public sealed override MessageType Type
        {
            get { return MessageType.WRITE_WORD; }
        }
    }

    /// <summary>
    /// DataContainer for SMBus Word Read message.
    /// </summary>
    public sealed class SmbTracerMessageReadWord : SmbTracerMessageCmdWord
    {
        /// <summary>
        /// Clone method.
        /// </summary>
        public sealed override System.Object Clone()
        {
            SmbTracerMessageReadWord clone = new SmbTracerMessageReadWord();
            clone.command = this.command;
            clone.command_name = this.command_name.Clone() as string;
            clone.pec = this.pec;            
            clone.data_word = this.data_word;
            return clone;
        }

        /// <summary>
        /// Gets the message type.
        /// </summary>
        public sealed override MessageType Type
        {
            get { return MessageType.READ_WORD; }
        }
    }

    /// <summary>
    /// DataContainer for SMBus Process Call message.
    /// </summary>
    public sealed partial class SmbTracerMessageProcessCall : SmbTracerMessageCmd
    {
        /// <summary>
        /// The word sent with the command.
        /// </summary>
        public UInt16 data_word;
        /// <summary>
        /// The word the device returned.
        /// </summary>
        public UInt16 result_word;

        /// <summary>
        /// Clone method.
        /// </summary>
        public sealed override System.Object Clone()
        {
            SmbTracerMessageProcessCall clone = new SmbTracerMessageProcessCall();
            clone.command = this.command;
            clone.command_name = this.command_name.Clone() as string;
            clone.pec = this.pec;            
            clone.data_word = this.data_word;
            // A process call has both the word that was sent and the word that came back, and both
            // are copied.
            clone.result_word = this.result_word;
            return clone;
        }

        /// <summary>
        /// Gets the message type.
        /// </summary>
        public sealed override MessageType Type
        {
            get { return MessageType.PROCESS_CALL; }
        }
    }

    /// <summary>
    /// DataContainer for SMBus Block Write message.
    /// </summary>
    public sealed class SmbTracerMessageBlockWrite : SmbTracerMessageCmdBlock
    {
        /// <summary>
        /// Clone method.
        /// </summary>
        public sealed override System.Object Clone()
        {
            SmbTracerMessageBlockWrite clone = new SmbTracerMessageBlockWrite();
            clone.command = this.command;
            clone.command_name = this.command_name.Clone() as string;
            clone.pec = this.pec;            
            // The payload list is cloned so that the clone does not share a mutable list with the
            // original message.
            clone.data = (ArrayListByte)this.data.Clone();
            return clone;
        }

        /// <summary>
        /// Gets the message type.
        /// </summary>
        public sealed override MessageType Type
        {
            get { return MessageType.BLOCK_WRITE; }
        }
    }
}
