namespace Norremex.Communication
{
	/// <summary>
	/// Gpro_CMD maps a Command to the ResponseCommand of the same name, so the two enums keep the
	/// same members and values.
	/// </summary>
	enum Command : byte
	{
		ReadParam = 0x01,
		WriteParam = 0x02,
		ReadSetup = 0x03,
		WriteSetup = 0x04
	}

	enum ResponseCommand : byte
	{
		ReadParam = 0x01,
		WriteParam = 0x02,
		ReadSetup = 0x03,
		WriteSetup = 0x04
	}
}
