/*
 * Wraps a native slave-RAM object: the constructor allocates a native block, builds the object in
 * it bound to the board's CPU handle and keeps the pointer. Dispose destroys and frees it once,
 * after which the pointer is null.
 */
using System;
using System.Runtime.InteropServices;

namespace brabevex.I2cApi.DotNet
{
	public sealed class SlaveRam : IDisposable
	{
		unsafe public SlaveRam(Board board)
		{
			unsafe
			{
				brabevex.I2cApi.Cpp.CSlaveRam* tmp_ptr;

				// A 16-byte block is requested; if non-null the native constructor runs on it, and
				// native exceptions are rethrown as managed ones. The finally frees the block
				// whenever m_slave_ram is still null, covering both a thrown constructor and a
				// null result.
				tmp_ptr = (brabevex.I2cApi.Cpp.CSlaveRam*) brabevex.I2cApi.Cpp.Module1.@new(16);
				try { if (tmp_ptr != (void*)0)

				        m_slave_ram = brabevex.I2cApi.Cpp.Module1.CSlaveRam_construct(tmp_ptr,board.TraciiCpu.CppTraciiCpu);

				      else m_slave_ram = (brabevex.I2cApi.Cpp.CSlaveRam*)0; }

				catch (brabevex.I2cApi.Cpp.NativeException e) { throw ExceptionMapping.ToManaged(e); }

				finally { if (m_slave_ram == (void*) 0) brabevex.I2cApi.Cpp.Module1.delete((void*) tmp_ptr);}

				return;
			}
		}

		unsafe private void Dispose_Embedded()
		{
			Dispose_Unmanaged();
		}

		unsafe private void Dispose_Unmanaged()
		{
			unsafe
			{
				// The destructor runs before the memory is freed; the field is then nulled so
				// CheckDisposed throws afterwards and a second Dispose does nothing.
				if (m_slave_ram == (void*) 0)
					return;
				void* ptr_to_deallocate = m_slave_ram;
				brabevex.I2cApi.Cpp.Module1.CSlaveRam_destructor(m_slave_ram);
				brabevex.I2cApi.Cpp.Module1.delete(ptr_to_deallocate);
				m_slave_ram = (brabevex.I2cApi.Cpp.CSlaveRam*) 0;
				return;
			}
		}

		unsafe private void CheckDisposed()
		{
			if(m_slave_ram == (void*)0)
				throw new System.ObjectDisposedException(this.GetType().FullName);
		}

		/// <summary>
		/// Both values of disposing end in Dispose_Unmanaged, so the native object is released the
		/// same way either way.
		/// </summary>
		protected void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				Dispose_Embedded();
			}
			else
			{
				Dispose_Unmanaged();
			}
		}

		public void Dispose()
		{
			this.Dispose(true);
			GC.SuppressFinalize(this);
		}

		unsafe private brabevex.I2cApi.Cpp.CSlaveRam* m_slave_ram;
	}
}
