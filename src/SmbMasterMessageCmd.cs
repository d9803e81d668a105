/*
 * Defines SMBus master message types by payload shape: word, 32-bit and 64-bit read and write,
 * process call with a transmit and a receive word, block write, block read, block write-read, and
 * host notify. Each class holds an address, a command byte, a PEC flag and data. Read variants
 * start with zeroed or empty data, filled later through setters or the lists. Constructors that
 * assign fields after the base constructor wrap that step in try/finally so Dispose(true) runs on
 * failure. Clone builds a fresh instance from a constructor and copies the values across.
 */
namespace brabevex.I2cApi.DotNet
{
/// <summary>
/// Word write: a command byte plus a 16-bit value, all passed to SmbMasterMessageCmdWord.
/// </summary>
public sealed class SmbMasterMessageWriteWord : SmbMasterMessageCmdWord
{
    public SmbMasterMessageWriteWord(I2cAddress i2c_address, byte cmd, ushort data, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool with_pec)
        : base(i2c_address, cmd, data, with_pec)
    {
    }

    /// <summary>
    /// Parameterless form used by Clone: a default address, command 0, data 0 and no PEC.
    /// </summary>
    public SmbMasterMessageWriteWord()
        : base(new I2cAddress(), 0, 0, false)
    {
    }

    /// <summary>
    /// Copies Address, Command, Data and WithPec through properties; Address is assigned as is,
    /// without the I2cAddress.Clone() call that ParsedTraceData.Clone makes.
    /// </summary>
    public sealed override object Clone()
    {
        SmbMasterMessageWriteWord ls = new SmbMasterMessageWriteWord();

        ls.Address = Address;
        ls.Command = Command;
        ls.Data = Data;
        ls.WithPec = WithPec;

        return ls;
    }
}

//-------------------------------------------------------------------------------------------------

public sealed class SmbMasterMessageReadWord : SmbMasterMessageCmdWord
{
    /// <summary>
    /// Takes no data argument, so the word starts at 0.
    /// </summary>
    public SmbMasterMessageReadWord(I2cAddress i2c_address, byte cmd, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool with_pec)
        : base(i2c_address, cmd, 0, with_pec)
    {
    }

    public SmbMasterMessageReadWord()
        : base(new I2cAddress(), 0, 0, false)
    {
    }

    public sealed override object Clone()
    {
        SmbMasterMessageReadWord ls = new SmbMasterMessageReadWord();

        ls.Address = Address;
        ls.Command = Command;
        // Data is copied too, so any value stored after construction carries over to the clone.
        ls.Data = Data;
        ls.WithPec = WithPec;

        return ls;
    }
}

//-------------------------------------------------------------------------------------------------

public abstract class SmbMasterMessageCmd32 : SmbMasterMessageCmd
{
    /// <summary>
    /// 32-bit payload; unlike the word classes, this base stores its own Data field.
    /// </summary>
    private uint m_data;
    public uint Data { get { return m_data; } set { m_data = value; } }

    protected SmbMasterMessageCmd32(I2cAddress i2c_address, byte cmd, uint data, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool with_pec)
        : base(i2c_address, cmd, with_pec)
    {
        // is_ok becomes true only after the body finishes. If anything in the try throws first,
        // finally calls Dispose(true) before the exception leaves the constructor, because the
        // caller never receives the object and so cannot dispose it.
        bool is_ok = false;

        try
        {
            m_data = data;

            is_ok = true;
        }
        finally
        {
            if (!is_ok)
                Dispose(true);
        }
    }
}

//-------------------------------------------------------------------------------------------------

public sealed class SmbMasterMessageWrite32 : SmbMasterMessageCmd32
{
    public SmbMasterMessageWrite32(I2cAddress i2c_address, byte cmd, uint data, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool with_pec)
        : base(i2c_address, cmd, data, with_pec)
    {
    }

    public SmbMasterMessageWrite32()
        : base(new I2cAddress(), 0, 0, false)
    {
    }

    /// <summary>
    /// Same property-by-property copy as the word classes, applied to the uint Data.
    /// </summary>
    public sealed override object Clone()
    {
        SmbMasterMessageWrite32 ue = new SmbMasterMessageWrite32();

        ue.Address = Address;
        ue.Command = Command;
        ue.Data = Data;
        ue.WithPec = WithPec;

        return ue;
    }
}

//-------------------------------------------------------------------------------------------------

public sealed class SmbMasterMessageRead32 : SmbMasterMessageCmd32
{
    /// <summary>
    /// Data starts at 0.
    /// </summary>
    public SmbMasterMessageRead32(I2cAddress i2c_address, byte cmd, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool with_pec)
        : base(i2c_address, cmd, 0, with_pec)
    {
    }

    public SmbMasterMessageRead32()
        : base(new I2cAddress(), 0, 0, false)
    {
    }

    public sealed override object Clone()
    {
        SmbMasterMessageRead32 ue = new SmbMasterMessageRead32();

        ue.Address = Address;
        ue.Command = Command;
        ue.Data = Data;
        ue.WithPec = WithPec;

        return ue;
    }
}

//-------------------------------------------------------------------------------------------------

public abstract class SmbMasterMessageCmd64 : SmbMasterMessageCmd
{
    private ulong m_data;
    public ulong Data { get { return m_data; } set { m_data = value; } }

    protected SmbMasterMessageCmd64(I2cAddress i2c_address, byte cmd, ulong data, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool with_pec)
        : base(i2c_address, cmd, with_pec)
    {
        // Same guarded assignment as SmbMasterMessageCmd32, with a 64-bit payload.
        bool is_ok = false;

        try
        {
            m_data = data;

            is_ok = true;
        }
        finally
        {
            if (!is_ok)
                Dispose(true);
        }
    }
}

//-------------------------------------------------------------------------------------------------

public sealed class SmbMasterMessageWrite64 : SmbMasterMessageCmd64
{
    public SmbMasterMessageWrite64(I2cAddress i2c_address, byte cmd, ulong data, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool with_pec)
        : base(i2c_address, cmd, data, with_pec)
    {
    }

    public SmbMasterMessageWrite64()
        : base(new I2cAddress(), 0, 0, false)
    {
    }

    /// <summary>
    /// Copies Address, Command, the ulong Data and WithPec through properties.
    /// </summary>
    public sealed override object Clone()
    {
        SmbMasterMessageWrite64 ue = new SmbMasterMessageWrite64();

        ue.Address = Address;
        ue.Command = Command;
        ue.Data = Data;
        ue.WithPec = WithPec;

        return ue;
    }
}

//-------------------------------------------------------------------------------------------------

public sealed class SmbMasterMessageRead64 : SmbMasterMessageCmd64
{
    public SmbMasterMessageRead64(I2cAddress i2c_address, byte cmd, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool with_pec)
        : base(i2c_address, cmd, 0, with_pec)
    {
    }

    public SmbMasterMessageRead64()
        : base(new I2cAddress(), 0, 0, false)
    {
    }

    public sealed override object Clone()
    {
        SmbMasterMessageRead64 ue = new SmbMasterMessageRead64();

        ue.Address = Address;
        ue.Command = Command;
        ue.Data = Data;
        ue.WithPec = WithPec;

        return ue;
    }
}

//-------------------------------------------------------------------------------------------------

public sealed class SmbMasterMessageCmdProcessCall : SmbMasterMessageCmd
{
    /// <summary>
    /// m_data_tx comes from the constructor; neither constructor sets m_data_rx, so it stays 0
    /// until DataRx is assigned.
    /// </summary>
    private ushort m_data_tx;
    private ushort m_data_rx;

    public SmbMasterMessageCmdProcessCall(I2cAddress i2c_address, byte cmd, ushort data_tx, 
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool with_pec)
        : base(i2c_address, cmd, with_pec)
    {
        bool is_ok = false;

        try
        {
            m_data_tx = data_tx;

            is_ok = true;
        }
        finally
        {
            if (!is_ok)
                Dispose(true);
        }
    }

    public SmbMasterMessageCmdProcessCall()
        : base(new I2cAddress(), 0, false)
    {
        // Same guarded pattern as the full constructor, with the transmit word set to 0.
        bool is_ok = false;

        try
        {
            m_data_tx = 0;

            is_ok = true;
        }
        finally
        {
            if (!is_ok)
                Dispose(true);
        }
    }

    /// <summary>
    /// Copies both words straight from the fields, so DataRx carries over as well.
    /// </summary>
    public sealed override object Clone()
    {
        SmbMasterMessageCmdProcessCall ls = new SmbMasterMessageCmdProcessCall();

        ls.Address = Address;
        ls.Command = Command;
        ls.m_data_tx = m_data_tx;
        ls.m_data_rx = m_data_rx;
        ls.WithPec = WithPec;

        return ls;
    }

    public ushort DataTx { get { return m_data_tx; } set { m_data_tx = value; } }
    public ushort DataRx { get { return m_data_rx; } set { m_data_rx = value; } }
}

//-------------------------------------------------------------------------------------------------

public abstract class SmbMasterMessageCmdBlock : SmbMasterMessageCmd
{
    /// <summary>
    /// The list reference is readonly and has only a getter, so callers change the bytes in place
    /// but cannot swap the list.
    /// </summary>
    private readonly System.Collections.Generic.List<byte> m_data;
    public System.Collections.Generic.List<byte> Data { get { return m_data; } }

    protected SmbMasterMessageCmdBlock(I2cAddress i2c_address, byte cmd, 
        System.Collections.Generic.IEnumerable<byte> data, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool with_pec)
        : base(i2c_address, cmd, with_pec)
    {
        // Copies the bytes into a new list, so later changes to the source sequence do not reach
        // this message; a null data argument throws ArgumentNullException from the List
        // constructor.
        m_data = new System.Collections.Generic.List<byte>(data);
    }
}

//-------------------------------------------------------------------------------------------------

public sealed class SmbMasterMessageBlockWrite : SmbMasterMessageCmdBlock
{
    public SmbMasterMessageBlockWrite(I2cAddress i2c_address, byte cmd, 
        System.Collections.Generic.IEnumerable<byte> data, 
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool with_pec)
        : base(i2c_address, cmd, data, with_pec)
    {
    }

    public SmbMasterMessageBlockWrite()
        : base(new I2cAddress(), 0, new System.Collections.Generic.List<byte>(), false)
    {
    }

    /// <summary>
    /// Passes this message's Data to the full constructor, which copies it into a new list, so the
    /// clone's bytes are independent of the original's.
    /// </summary>
    public sealed override object Clone()
    {
        SmbMasterMessageBlockWrite ls = new SmbMasterMessageBlockWrite(
            Address, Command, Data, WithPec);

        return ls;
    }
}

//-------------------------------------------------------------------------------------------------

public sealed class SmbMasterMessageBlockRead : SmbMasterMessageCmdBlock
{
    /// <summary>
    /// Block read starts with an empty Data list, which must be filled in place because Data has no
    /// setter.
    /// </summary>
    public SmbMasterMessageBlockRead(I2cAddress i2c_address, byte cmd, 
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool with_pec)
        : base(i2c_address, cmd, new System.Collections.Generic.List<byte>(), with_pec)
    {
    }

    public SmbMasterMessageBlockRead()
        : base(new I2cAddress(), 0, new System.Collections.Generic.List<byte>(), false)
    {
    }

    public sealed override object Clone()
    {
        SmbMasterMessageBlockRead ue = new SmbMasterMessageBlockRead();

        ue.Address = Address;
        ue.Command = Command;
        // Data has no setter, so the bytes are appended to the clone's own empty list.
        ue.Data.AddRange(Data);
        ue.WithPec = WithPec;

        return ue;
    }
}

//-------------------------------------------------------------------------------------------------

public sealed class SmbMasterMessageBlockWriteRead : SmbMasterMessageCmd
{
    public SmbMasterMessageBlockWriteRead(I2cAddress i2c_address, byte cmd, 
        System.Collections.Generic.IEnumerable<byte> data_tx,
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool with_pec)
        : base(i2c_address, cmd, with_pec)
    {
        // The field initializers below run before this body, so these assignments replace their
        // lists: DataTx gets a copy of data_tx (null throws ArgumentNullException), and DataRx
        // starts empty.
        m_data_tx = new System.Collections.Generic.List<byte>(data_tx);
        m_data_rx = new System.Collections.Generic.List<byte>();
    }
    private readonly System.Collections.Generic.List<byte> m_data_tx = new System.Collections.Generic.List<byte>();
    private readonly System.Collections.Generic.List<byte> m_data_rx = new System.Collections.Generic.List<byte>();

    /// <summary>
    /// Keeps the two empty lists from the field initializers.
    /// </summary>
    public SmbMasterMessageBlockWriteRead()
        : base(new I2cAddress(), 0, false)
    {
    }

    public sealed override object Clone()
    {
        SmbMasterMessageBlockWriteRead ue = new SmbMasterMessageBlockWriteRead();

        ue.Address = Address;
        ue.Command = Command;
        // Both lists are appended with AddRange because they have no setters, which leaves the
        // clone's lists separate from the original's.
        ue.DataTx.AddRange(DataTx);
        ue.DataRx.AddRange(DataRx);
        ue.WithPec = WithPec;

        return ue;
    }

    public System.Collections.Generic.List<byte> DataTx { get { return m_data_tx; } }
    public System.Collections.Generic.List<byte> DataRx { get { return m_data_rx; } }
}

//-------------------------------------------------------------------------------------------------

public sealed class SmbMasterMessageHostNotify : SmbMasterMessage
{
    /// <summary>
    /// Host notify derives from SmbMasterMessage rather than SmbMasterMessageCmd, so it has no
    /// command byte or PEC flag, only an address and this 16-bit word.
    /// </summary>
    private ushort m_data;

    public SmbMasterMessageHostNotify(I2cAddress i2c_address, ushort data)
        : base(i2c_address)
    {
        bool is_ok = false;

        try
        {
            m_data = data;

            is_ok = true;
        }
        finally
        {
            if (!is_ok)
                Dispose(true);
        }
    }

    public SmbMasterMessageHostNotify()
        : base(new I2cAddress())
    {
        // Same guarded assignment as the full constructor; Clone uses this form.
        bool is_ok = false;

        try
        {
            m_data = 0;

            is_ok = true;
        }
        finally
        {
            if (!is_ok)
                Dispose(true);
        }
    }

    /// <summary>
    /// Copies Address and the data word, which is all the state this class adds.
    /// </summary>
    public sealed override object Clone()
    {
        SmbMasterMessageHostNotify ls = new SmbMasterMessageHostNotify();

        ls.Address = Address;
        ls.m_data = m_data;

        return ls;
    }

    public ushort Data { get { return m_data; } set { m_data = value; } }
}
}
