namespace brabevex.I2cApi.DotNet
{
	/// <summary>
	/// Hardware type of a board (see HardwareInfo.GetBoardTypeAsString).
	/// </summary>
	public enum BoardType
	{
		TRACII_XL,
		TRACII_XL2,
		CONNII,
		CONNII_MM,
		CONNII_MM2,
		DUMMY
	}
}
