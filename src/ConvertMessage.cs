/*
 * Turns a raw tracer record, reached through a pointer, into a managed TracerMessage. The
 * timestamp and data fields are copied as they are, and each enum field is translated through a
 * switch over its named members. Any enum value without a matching case throws
 * NotImplementedException, so the whole conversion fails instead of returning a default. The
 * pointer is dereferenced without a null check, so it must be valid.
 */
namespace brabevex.I2cApi.DotNet
{
	using System;
	using brabevex.I2cApi.Cpp;

	internal sealed class ConvertMessage
	{
		/// <summary>
		/// Copies a raw tracer record into a managed one.
		/// </summary>
		internal static unsafe TracerMessage ToManaged(STracerMessage* unmanaged)
		{
			TracerMessage msg = new TracerMessage();
			msg.Type = TypeToManaged(unmanaged->type);
			msg.Timestamp = unmanaged->timestamp;
			msg.Data = unmanaged->data;
			msg.Confirmation = DataConfirmationToManaged(unmanaged->confirmation);
			return msg;
		}

		private static TracerMessageType TypeToManaged(ETracerMessageType unmanaged)
		{
			// Mapping by member name rather than by numeric cast means the native and managed
			// enums need not share underlying values.
			switch(unmanaged)
			{
				case ETracerMessageType.START:
					return TracerMessageType.START;
				case ETracerMessageType.REPEATED_START:
					return TracerMessageType.REPEATED_START;
				case ETracerMessageType.DATA:
					return TracerMessageType.DATA;
				case ETracerMessageType.STOP:
					return TracerMessageType.STOP;
			}
			throw new NotImplementedException();
		}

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
			throw new NotImplementedException();
		}

		/// <summary>
		/// This is the reverse of DataConfirmationToManaged and throws the same way for unlisted
		/// values.
		/// </summary>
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
