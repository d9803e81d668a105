namespace brabevex.I2cApi.DotNet
{
	/// <summary>
	/// Confirmation of a traced byte: none seen, acknowledged or not acknowledged.
	/// </summary>
	public enum TracerMessageDataConfirmation
	{
		DATA_CONFIRMATION_NONE,
		DATA_CONFIRMATION_ACK,
		DATA_CONFIRMATION_NACK
	}
}
