using System;

namespace Norremex.Communication
{
	/// <summary>
	/// One request frame: Communicator.Header, Communicator.DeviceID, the command byte, a length
	/// byte, the data, then a checksum byte, the sum of every earlier byte plus
	/// Communicator.Checksum, modulo 256.
	/// </summary>
	class SendPacket
	{
		readonly byte[] packet;

		public byte[] Packet {
			get {
				return this.packet;
			}
		}

		public SendPacket(Command command, byte[] data, int offset, int count) :
			this(new byte[] { Communicator.Header, Communicator.DeviceID }, Communicator.Checksum, command, data, offset, count)
		{
		}

		protected SendPacket(byte[] header, byte checksum, Command command, byte[] data, int offset, int count)
		{
			this.packet = new byte[header.Length + count + 3];
			Array.Copy(header, this.packet, header.Length);
			this.packet[header.Length] = (byte)command;
			this.packet[header.Length + 1] = (byte)count;
			Array.Copy(data, offset, this.packet, header.Length + 2, count);
			for(int i = 0; i < this.packet.Length - 1; i++) {
				checksum += this.packet[i];
			}
			this.packet[this.packet.Length - 1] = checksum;
		}

		public override string ToString()
		{
			string tStr = "";
			foreach(byte b in this.packet) {
				tStr += string.Format("0x{0:X}", b) + " ";
			}
			return tStr;
		}
	}
}
