namespace Norremex.Jupiter.JM1.Struct
{
	enum DataType : byte
	{
		Param,
		Setup
	}

	enum FileRecoveryState
	{
		RecoverySuccess,
		FileFormatFailed,
		UnSupportedDevice,
		UnSupportedVersion,
		DataTypeFailed
	}

	/// <summary>
	/// The device's items; a bound control's Name is one of these member names.
	/// </summary>
	enum Param
	{
		Gain,
		Offset,
		Limit
	}

	enum Setup
	{
		Address,
		Mode,
		Unit
	}

	class Configuration
	{
	}

	class UpdateInfo
	{
	}
}
