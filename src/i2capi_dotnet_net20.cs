/*
 * Wraps two native I2C bus test engines, one driving the bus as master and one acting as slave, in
 * disposable managed classes that each hold a raw pointer to their native object. Each constructor
 * gets raw memory, runs a Module1 call on it and frees the memory if that call throws. After that,
 * every public member checks the pointer and forwards its arguments to one Module1 call. The
 * master also builds write, read and write-then-read transfers out of its start, byte, ack and
 * stop steps, and hands SMBus/PMBus messages to a helper built around itself. Dispose and the
 * finalizer both release the native object once and null the pointer, after which members throw
 * ObjectDisposedException.
 */
using brabevex.I2cApi.Cpp;

namespace brabevex.I2cApi.DotNet
{
    /// <summary>
    /// The pointer field is the only state this class keeps; null means the native object was
    /// released or never created.
    /// </summary>
    public sealed class NegativeTesterMaster : System.IDisposable
    {
        private unsafe Cpp.CNegativeTesterMaster* m_neg_tester_master;

        public unsafe NegativeTesterMaster()
        {
            // The native object is built in two steps: raw memory of a fixed size comes from
            // Module1.@new, then Module1.akp is called on it and its return value becomes the
            // stored pointer.
            Cpp.CNegativeTesterMaster* memory = (Cpp.CNegativeTesterMaster*)Module1.@new(136ul);
            // Tells the finally block whether akp returned normally, so the memory is freed only
            // on the failing path.
            bool constructed = false;
            try
            {
                // If the allocation yields null, the field stays null and every later member
                // throws ObjectDisposedException as if the object were already disposed.
                m_neg_tester_master = memory != null ? Module1.akp(memory) : null;
                constructed = true;
            }
            finally
            {
                // Only when akp threw is the raw memory freed here; on success the field owns it
                // and ReleaseNative frees it later.
                if (!constructed)
                {
                    Module1.delete(memory);
                }
            }
        }

        /// <summary>
        /// Runs only if Dispose was never called, because Dispose suppresses finalization; it takes
        /// the same release path with disposing false.
        /// </summary>
        ~NegativeTesterMaster()
        {
            Dispose(false);
        }

        /// <summary>
        /// Reached only from Dispose(true); today it does nothing beyond the native release.
        /// </summary>
        private void CleanUp()
        {
            ReleaseNative();
        }

        private unsafe void ReleaseNative()
        {
            // The pointer is read into a local and the field is cleared at the end, so a second
            // call finds null and skips both native calls.
            Cpp.CNegativeTesterMaster* tester = m_neg_tester_master;
            if (tester != null)
            {
                // The pointer, reinterpreted as the messages type, goes to Module1.wp before the
                // memory is freed; reversing the two calls would hand wp freed memory.
                Module1.wp((Cpp.CNegativeTester.SMessagesMaster*)tester);
                Module1.delete(tester);
            }
            // Clearing the field makes release run once and turns every later member call into
            // ObjectDisposedException.
            m_neg_tester_master = null;
        }

        /// <summary>
        /// Like every property in this class, each accessor checks the pointer first and then
        /// passes the value unchanged to a Module1 getter or setter; no range check happens on the
        /// managed side, so any uint goes through.
        /// </summary>
        public unsafe uint Bitrate
        {
            get { CheckDisposed(); return Module1.akr(m_neg_tester_master); }
            set { CheckDisposed(); Module1.akq(m_neg_tester_master, value); }
        }

        public unsafe uint BitrateHighSpeed
        {
            get { CheckDisposed(); return Module1.akt(m_neg_tester_master); }
            set { CheckDisposed(); Module1.aks(m_neg_tester_master, value); }
        }

        /// <summary>
        /// The timing properties all follow the same forward-only pattern; nothing here limits
        /// their values or relates one to another.
        /// </summary>
        public unsafe uint TimeLowBeforeHigh
        {
            get { CheckDisposed(); return Module1.aku(m_neg_tester_master); }
            set { CheckDisposed(); Module1.akv(m_neg_tester_master, value); }
        }

        public unsafe uint TimeLowAfterHigh
        {
            get { CheckDisposed(); return Module1.akw(m_neg_tester_master); }
            set { CheckDisposed(); Module1.akx(m_neg_tester_master, value); }
        }

        public unsafe uint TimeHigh
        {
            get { CheckDisposed(); return Module1.aky(m_neg_tester_master); }
            set { CheckDisposed(); Module1.akz(m_neg_tester_master, value); }
        }

        public unsafe uint TimeBuf
        {
            get { CheckDisposed(); return Module1.ala(m_neg_tester_master); }
            set { CheckDisposed(); Module1.alb(m_neg_tester_master, value); }
        }

        public unsafe uint TimeSuSta
        {
            get { CheckDisposed(); return Module1.alc(m_neg_tester_master); }
            set { CheckDisposed(); Module1.ald(m_neg_tester_master, value); }
        }

        public unsafe uint TimeHdSta
        {
            get { CheckDisposed(); return Module1.ale(m_neg_tester_master); }
            set { CheckDisposed(); Module1.alf(m_neg_tester_master, value); }
        }

        public unsafe uint TimeSuSto
        {
            get { CheckDisposed(); return Module1.alg(m_neg_tester_master); }
            set { CheckDisposed(); Module1.alh(m_neg_tester_master, value); }
        }

        public unsafe uint TimeSp
        {
            get { CheckDisposed(); return Module1.ali(m_neg_tester_master); }
            set { CheckDisposed(); Module1.alj(m_neg_tester_master, value); }
        }

        /// <summary>
        /// The high-speed timings are a separate set with their own native getters and setters, so
        /// changing a standard timing leaves these unchanged.
        /// </summary>
        public unsafe uint TimeHighSpeedLowBeforeHigh
        {
            get { CheckDisposed(); return Module1.alk(m_neg_tester_master); }
            set { CheckDisposed(); Module1.all(m_neg_tester_master, value); }
        }

        public unsafe uint TimeHighSpeedLowAfterHigh
        {
            get { CheckDisposed(); return Module1.alm(m_neg_tester_master); }
            set { CheckDisposed(); Module1.aln(m_neg_tester_master, value); }
        }

        public unsafe uint TimeHighSpeedHigh
        {
            get { CheckDisposed(); return Module1.alo(m_neg_tester_master); }
            set { CheckDisposed(); Module1.alp(m_neg_tester_master, value); }
        }

        public unsafe uint TimeHighSpeedSuSta
        {
            get { CheckDisposed(); return Module1.alq(m_neg_tester_master); }
            set { CheckDisposed(); Module1.alr(m_neg_tester_master, value); }
        }

        public unsafe uint TimeHighSpeedHdSta
        {
            get { CheckDisposed(); return Module1.als(m_neg_tester_master); }
            set { CheckDisposed(); Module1.alt(m_neg_tester_master, value); }
        }

        public unsafe uint TimeHighSpeedSuSto
        {
            get { CheckDisposed(); return Module1.alu(m_neg_tester_master); }
            set { CheckDisposed(); Module1.alv(m_neg_tester_master, value); }
        }

        public unsafe bool IgnoreStretching
        {
            // MarshalAs U1 marshals the bool as a single byte in both directions, so the value
            // crosses to native code as 0 or 1.
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
            get { CheckDisposed(); return Module1.alx(m_neg_tester_master); }
            [param: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
            set { CheckDisposed(); Module1.alw(m_neg_tester_master, value); }
        }

        public unsafe bool StopAtArbitrationLost
        {
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
            get { CheckDisposed(); return Module1.alz(m_neg_tester_master); }
            [param: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
            set { CheckDisposed(); Module1.aly(m_neg_tester_master, value); }
        }

        /// <summary>
        /// A ushort, so counts are limited to 0 through 65535 before reaching native code.
        /// </summary>
        public unsafe ushort LoopCount
        {
            get { CheckDisposed(); return Module1.amb(m_neg_tester_master); }
            set { CheckDisposed(); Module1.ama(m_neg_tester_master, value); }
        }

        public unsafe NegativeTester.ENackBehaviour NackBehaviour
        {
            // The enum is converted by numeric value in both directions, so the managed and native
            // ENackBehaviour types must keep the same numbering; a value outside the native enum
            // passes through unchecked.
            get { CheckDisposed(); return (NegativeTester.ENackBehaviour)Module1.amd(m_neg_tester_master); }
            set { CheckDisposed(); Module1.amc(m_neg_tester_master, (Cpp.CNegativeTester.ENackBehaviour)value); }
        }

        public unsafe bool CreateSpikes
        {
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
            get { CheckDisposed(); return Module1.amf(m_neg_tester_master); }
            [param: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
            set { CheckDisposed(); Module1.ame(m_neg_tester_master, value); }
        }

        public unsafe byte HighSpeedToken
        {
            // The byte is stored through the native setter exactly as given; any use of it is
            // decided by native code.
            get { CheckDisposed(); return Module1.amh(m_neg_tester_master); }
            set { CheckDisposed(); Module1.amg(m_neg_tester_master, value); }
        }

        public unsafe void Clear()
        {
            // Checks the pointer like every other member, then forwards to the native call with no
            // arguments.
            CheckDisposed();
            Module1.ami(m_neg_tester_master);
        }

        public unsafe bool Testpin1
        {
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
            get { CheckDisposed(); return Module1.amk(m_neg_tester_master); }
            [param: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
            set { CheckDisposed(); Module1.amj(m_neg_tester_master, value); }
        }

        public unsafe bool Testpin2
        {
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
            get { CheckDisposed(); return Module1.amm(m_neg_tester_master); }
            [param: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
            set { CheckDisposed(); Module1.aml(m_neg_tester_master, value); }
        }

        /// <summary>
        /// Each send and receive step forwards one bus action to the native object; the transfer
        /// helpers below call them in protocol order.
        /// </summary>
        public unsafe void SendStart()
        {
            CheckDisposed();
            Module1.amn(m_neg_tester_master);
        }

        public unsafe void SendRepeatedStart()
        {
            CheckDisposed();
            Module1.amo(m_neg_tester_master);
        }

        public unsafe void SendStop()
        {
            CheckDisposed();
            Module1.amp(m_neg_tester_master);
        }

        public unsafe void SendRepeatedStartHighSpeed()
        {
            CheckDisposed();
            Module1.amq(m_neg_tester_master);
        }

        public unsafe void SendStopHighSpeed()
        {
            CheckDisposed();
            Module1.amr(m_neg_tester_master);
        }

        public unsafe void SendBit([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool data)
        {
            CheckDisposed();
            // The single bit is passed as a one-byte bool, the same marshaling used by the other
            // bool parameters.
            Module1.ams(m_neg_tester_master, data);
        }

        public unsafe void SendByte(byte data)
        {
            CheckDisposed();
            // Sends the byte as given; the transfer helpers also use this for the address byte
            // built in SendAddress.
            Module1.amt(m_neg_tester_master, data);
        }

        public unsafe void SendAckBit()
        {
            CheckDisposed();
            Module1.amu(m_neg_tester_master);
        }

        public unsafe void SendNackBit()
        {
            CheckDisposed();
            Module1.amv(m_neg_tester_master);
        }

        public unsafe void SendBitHighSpeed([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool data, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool enable_current_source)
        {
            CheckDisposed();
            // Both flags pass straight through; enable_current_source is not checked or changed
            // here.
            Module1.amw(m_neg_tester_master, data, enable_current_source);
        }

        public unsafe void SendByteHighSpeed(byte data)
        {
            CheckDisposed();
            Module1.amx(m_neg_tester_master, data);
        }

        public unsafe void SendAckBitHighSpeed()
        {
            CheckDisposed();
            Module1.amy(m_neg_tester_master);
        }

        public unsafe void SendNackBitHighSpeed()
        {
            CheckDisposed();
            Module1.amz(m_neg_tester_master);
        }

        /// <summary>
        /// Returns nothing to the caller; no received value is handed back by this method.
        /// </summary>
        public unsafe void ReceiveBit()
        {
            CheckDisposed();
            Module1.ana(m_neg_tester_master);
        }

        public unsafe void ReceiveByte()
        {
            CheckDisposed();
            Module1.anb(m_neg_tester_master);
        }

        /// <summary>
        /// ignore_nack passes through unchanged; the transfer helpers in this class always pass
        /// false.
        /// </summary>
        public unsafe void ReceiveAckBit([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool ignore_nack)
        {
            CheckDisposed();
            Module1.anc(m_neg_tester_master, ignore_nack);
        }

        public unsafe void ReceiveBitHighSpeed([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool enable_current_source)
        {
            CheckDisposed();
            Module1.ane(m_neg_tester_master, enable_current_source);
        }

        public unsafe void ReceiveByteHighSpeed()
        {
            CheckDisposed();
            Module1.anf(m_neg_tester_master);
        }

        public unsafe void ReceiveAckBitHighSpeed([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool ignore_nack)
        {
            CheckDisposed();
            Module1.ang(m_neg_tester_master, ignore_nack);
        }

        /// <summary>
        /// Takes no argument; the token value is not passed by this call.
        /// </summary>
        public unsafe void SendHighSpeedToken()
        {
            CheckDisposed();
            Module1.anj(m_neg_tester_master);
        }

        public void SendSmbMasterMessage(SmbMasterMessage msg)
        {
            // Performs no disposed check itself; a new NegativeTesterSmbMaster is built around
            // this instance on each call and its TransferData drives the transfer.
            new NegativeTesterSmbMaster(this).TransferData(msg);
        }

        public void SendPmbusMasterMessage(PmbusMasterMessageGroupCmd msg)
        {
            // Same pattern for a PMBus group command: a fresh helper per call, all bus access
            // going back through this instance.
            new NegativeTesterSmbMaster(this).TransferData(msg);
        }

        public void SendPmbusMasterMessage(PmbusMasterMessage msg)
        {
            // Overload for a single PMBus message, resolved at compile time by the argument type.
            new NegativeTesterSmbMaster(this).TransferData(msg);
        }

        /// <summary>
        /// START, then the 7 bit address with the write bit and each data byte, every byte followed
        /// by the slave's ACK bit; no STOP, so a repeated START (repeated_start) can follow.
        /// </summary>
        internal void SendTransmitterWithoutStop(bool repeated_start, I2cAddress address, System.Collections.Generic.List<byte> data)
        {
            // The address phase uses the write direction (read false), so the address byte ends in
            // 0.
            SendAddress(repeated_start, address, false);
            // An empty list sends only the address phase; a null list throws
            // NullReferenceException when foreach starts.
            foreach (byte b in data)
            {
                SendByte(b);
                // After every data byte the master reads the acknowledge bit with ignore_nack
                // false.
                ReceiveAckBit(false);
            }
        }

        internal void SendTransmitter(I2cAddress address, System.Collections.Generic.List<byte> data)
        {
            // Begins with a plain START, not a repeated one, and closes with STOP.
            SendTransmitterWithoutStop(false, address, data);
            SendStop();
        }

        /// <summary>
        /// The write part, then a repeated START and cnt bytes read, then STOP.
        /// </summary>
        internal void SendTransmitterReceiver(I2cAddress address, System.Collections.Generic.List<byte> data, int cnt)
        {
            // For data {0x10} and cnt 2: START, address write byte, 0x10, then the read below.
            SendTransmitterWithoutStop(false, address, data);
            // The read phase opens with a repeated START so the bus is never released between
            // write and read; the same address is used with the read bit set.
            SendReceiverWithoutStop(true, address, cnt);
            SendStop();
        }

        internal void SendReceiver(I2cAddress address, int cnt)
        {
            // A read-only transfer: plain START, address with read bit, cnt bytes, then STOP.
            SendReceiverWithoutStop(false, address, cnt);
            SendStop();
        }

        /// <summary>
        /// The address with the read bit, then cnt bytes, each but the last ACKed by the master and
        /// the last one NACKed.
        /// </summary>
        private void SendReceiverWithoutStop(bool repeated_start, I2cAddress address, int cnt)
        {
            SendAddress(repeated_start, address, true);
            // With cnt 3, bytes 0 and 1 get ACK and byte 2 gets NACK; with cnt 0 or less the loop
            // is skipped and only the address phase is sent.
            for (int i = 0; i < cnt; i++)
            {
                ReceiveByte();
                // cnt - 1 is the index of the last byte; only that byte is followed by NACK.
                if (i < cnt - 1)
                {
                    SendAckBit();
                }
                else
                {
                    SendNackBit();
                }
            }
        }

        private void SendAddress(bool repeated_start, I2cAddress address, bool read)
        {
            // Chooses the start condition that begins this phase: repeated START inside a combined
            // transfer, plain START otherwise.
            if (repeated_start)
            {
                SendRepeatedStart();
            }
            else
            {
                SendStart();
            }
            // The 7-bit address is shifted left one place and the direction goes in bit 0: address
            // 0x50 gives 0xA0 for write and 0xA1 for read; the byte cast keeps only the low eight
            // bits, so the address must be in 0 to 127.
            SendByte((byte)((address.Address << 1) | (read ? 1 : 0)));
            // The slave's acknowledge of the address is read with ignore_nack false, the same way
            // data bytes are.
            ReceiveAckBit(false);
        }

        public unsafe void Delay(uint time)
        {
            CheckDisposed();
            // The time value is forwarded unchanged; its unit is not defined in this class.
            Module1.ant(m_neg_tester_master, time);
        }

        public unsafe NegativeTester.MessagesMaster GetMessages()
        {
            CheckDisposed();
            // Each call wraps the pointer returned by the native call in a new MessagesMaster
            // object.
            return new NegativeTester.MessagesMaster(Module1.anu(m_neg_tester_master));
        }

        /// <summary>
        /// The null pointer is the only disposed marker, shared by construction failure and both
        /// release paths.
        /// </summary>
        private unsafe void CheckDisposed()
        {
            if (m_neg_tester_master == null)
            {
                throw new System.ObjectDisposedException(GetType().FullName);
            }
        }

        /// <summary>
        /// Both branches end in the same native release; disposing is true from Dispose() and false
        /// from the finalizer.
        /// </summary>
        protected void Dispose([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                CleanUp();
            }
            else
            {
                ReleaseNative();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            // Called after the release so the finalizer will not run a second release path for
            // this object.
            System.GC.SuppressFinalize(this);
        }
    }

    public sealed partial class NegativeTesterSlave : System.IDisposable
    {
        /// <summary>
        /// The only state of the slave wrapper; null means released or never created, and every
        /// member checks it first.
        /// </summary>
        private unsafe Cpp.CNegativeTesterSlave* m_neg_tester_slave;

        public unsafe NegativeTesterSlave()
        {
            // Same two-step construction as the master, with a smaller allocation and Module1.anv
            // run on the memory.
            Cpp.CNegativeTesterSlave* memory = (Cpp.CNegativeTesterSlave*)Module1.@new(64ul);
            bool constructed = false;
            try
            {
                m_neg_tester_slave = memory != null ? Module1.anv(memory) : null;
                constructed = true;
            }
            finally
            {
                // Frees the raw memory only if anv threw; otherwise the field takes ownership.
                if (!constructed)
                {
                    Module1.delete(memory);
                }
            }
        }

        /// <summary>
        /// Runs only when Dispose was skipped, since Dispose suppresses finalization.
        /// </summary>
        ~NegativeTesterSlave()
        {
            Dispose(false);
        }

        private void CleanUp()
        {
            ReleaseNative();
        }

        /// <summary>
        /// Both the Dispose path and the finalizer path end here; a second call does nothing.
        /// </summary>
        private unsafe void ReleaseNative()
        {
            Cpp.CNegativeTesterSlave* tester = m_neg_tester_slave;
            if (tester != null)
            {
                // The destruct call runs on the object before its memory is freed; freeing first
                // would leave the destruct call working on freed memory.
                Module1.NegativeTesterSlaveDestruct(tester);
                Module1.delete(tester);
            }
            // Clearing the field makes later member calls throw ObjectDisposedException.
            m_neg_tester_slave = null;
        }

        public unsafe void Clear()
        {
            CheckDisposed();
            Module1.anw(m_neg_tester_slave);
        }

        public unsafe bool Testpin1
        {
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
            get { CheckDisposed(); return Module1.any(m_neg_tester_slave); }
            [param: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
            set { CheckDisposed(); Module1.anx(m_neg_tester_slave, value); }
        }

        public unsafe bool Testpin2
        {
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
            get { CheckDisposed(); return Module1.aoa(m_neg_tester_slave); }
            [param: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
            set { CheckDisposed(); Module1.anz(m_neg_tester_slave, value); }
        }

        public unsafe uint Stretching
        {
            // Each slave property checks the pointer and forwards the value unchanged to its
            // Module1 getter or setter.
            get { CheckDisposed(); return Module1.aoc(m_neg_tester_slave); }
            set { CheckDisposed(); Module1.aob(m_neg_tester_slave, value); }
        }

        public unsafe byte SlaveAddress
        {
            // A byte forwarded as-is; nothing here checks it against a 7-bit range or shifts it.
            get { CheckDisposed(); return Module1.aoe(m_neg_tester_slave); }
            set { CheckDisposed(); Module1.aod(m_neg_tester_slave, value); }
        }

        public unsafe byte SlaveAddressMask
        {
            // Stored separately from the address through its own native setter; no check ties the
            // two together.
            get { CheckDisposed(); return Module1.aog(m_neg_tester_slave); }
            set { CheckDisposed(); Module1.aof(m_neg_tester_slave, value); }
        }

        public unsafe bool RestartAfterNackOrStop
        {
            // Bool properties use one-byte marshaling, so values cross as 0 or 1.
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
            get { CheckDisposed(); return Module1.aoi(m_neg_tester_slave); }
            [param: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
            set { CheckDisposed(); Module1.aoh(m_neg_tester_slave, value); }
        }

        public unsafe bool LoopMode
        {
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
            get { CheckDisposed(); return Module1.aok(m_neg_tester_slave); }
            [param: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
            set { CheckDisposed(); Module1.aoj(m_neg_tester_slave, value); }
        }

        public unsafe void CreateStart()
        {
            // The Create members each forward one slave-side bus step to the native object and
            // return nothing.
            CheckDisposed();
            Module1.aol(m_neg_tester_slave);
        }

        public unsafe void CreateTransmitterBit([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool data)
        {
            CheckDisposed();
            Module1.aom(m_neg_tester_slave, data);
        }

        public unsafe void CreateTransmitterByte(byte data)
        {
            CheckDisposed();
            Module1.aon(m_neg_tester_slave, data);
        }

        public unsafe void CreateTransmitterAckBit()
        {
            CheckDisposed();
            Module1.aoo(m_neg_tester_slave);
        }

        public unsafe void CreateReceiverBit()
        {
            CheckDisposed();
            Module1.aop(m_neg_tester_slave);
        }

        public unsafe void CreateReceiverByte()
        {
            CheckDisposed();
            Module1.aoq(m_neg_tester_slave);
        }

        public unsafe void CreateReceiverAckBit()
        {
            CheckDisposed();
            Module1.aor(m_neg_tester_slave);
        }

        public unsafe void CreateReceiverNackBit()
        {
            CheckDisposed();
            Module1.aos(m_neg_tester_slave);
        }

        public unsafe void CreateReceiver(uint cnt)
        {
            CheckDisposed();
            // The count is a uint here, unlike the master's int read count, so negative values
            // cannot be passed.
            Module1.aou(m_neg_tester_slave, cnt);
        }

        public unsafe NegativeTester.MessagesSlave GetMessages()
        {
            CheckDisposed();
            // Each call wraps the native result in a new MessagesSlave object.
            return new NegativeTester.MessagesSlave(Module1.aov(m_neg_tester_slave));
        }

        private unsafe void CheckDisposed()
        {
            if (m_neg_tester_slave == null)
            {
                // FullName gives the exception the namespace-qualified class name.
                throw new System.ObjectDisposedException(GetType().FullName);
            }
        }

        protected void Dispose([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing)
        {
            // Both branches release the same way; only the caller differs.
            if (disposing)
            {
                CleanUp();
            }
            else
            {
                ReleaseNative();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            // Suppresses finalization after the release so the finalizer will not run later for
            // this object.
            System.GC.SuppressFinalize(this);
        }
    }

}
