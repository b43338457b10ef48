namespace Norremex.Communication
{
	/// <summary>
	/// The Gpro request frame: 0x4D 0x54 0x50 (MTP), the command byte, a length byte, the data, then
	/// the sum of every earlier byte modulo 256.
	/// </summary>
	class GproSendPacket : SendPacket
	{
		public GproSendPacket(Command command, byte[] data, int offset, int count) :
			base(new byte[] { 0x4D, 0x54, 0x50 }, 0x00, command, data, offset, count)
		{
		}
	}
}
