namespace brabevex.I2cApi.DotNet
{
	using System;
	using brabevex.I2cApi.Cpp;

	/// <summary>
	/// Maps data-confirmation states one to one between the managed enum and the native
	/// ETracerMessageDataConfirmation. Neither direction falls back to a default state.
	/// </summary>
	internal sealed class ConvertMessage
	{
		private static TracerMessageDataConfirmation DataConfirmationToManaged(ETracerMessageDataConfirmation unmanaged)
		{
			switch(unmanaged)
			{
				case ETracerMessageDataConfirmation.DATA_CONFIRMATION_NONE:
					return TracerMessageDataConfirmation.DATA_CONFIRMATION_NONE;
				case ETracerMessageDataConfirmation.DATA_CONFIRMATION_ACK:
					return TracerMessageDataConfirmation.DATA_CONFIRMATION_ACK;
				case ETracerMessageDataConfirmation.DATA_CONFIRMATION_NACK:
					return TracerMessageDataConfirmation.DATA_CONFIRMATION_NACK;
			}
			// Reached only by a value outside the three named states, such as an integer cast to
			// the enum. Such a value throws instead of becoming DATA_CONFIRMATION_NONE.
			throw new NotImplementedException();
		}

		private static ETracerMessageDataConfirmation DataConfirmationToUnmanaged(TracerMessageDataConfirmation managed)
		{
			switch(managed)
			{
				case TracerMessageDataConfirmation.DATA_CONFIRMATION_NONE:
					return ETracerMessageDataConfirmation.DATA_CONFIRMATION_NONE;
				case TracerMessageDataConfirmation.DATA_CONFIRMATION_ACK:
					return ETracerMessageDataConfirmation.DATA_CONFIRMATION_ACK;
				case TracerMessageDataConfirmation.DATA_CONFIRMATION_NACK:
					return ETracerMessageDataConfirmation.DATA_CONFIRMATION_NACK;
			}
			throw new NotImplementedException();
		}
	}//class
}//namespace
