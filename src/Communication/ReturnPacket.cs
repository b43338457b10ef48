namespace Norremex.Communication
{
	/// <summary>
	/// Parses one reply to CMD a byte at a time, in SendPacket's layout: Communicator.Header,
	/// Communicator.DeviceID, the command byte, a length byte, that many data bytes, then the
	/// checksum byte.
	/// </summary>
	class ReturnPacket
	{
		readonly Command command;
		int dataLength;

		byte[] data;
		byte checksum = Communicator.Checksum;
		int idx;

		int packageLength {
			get {
				// Before the length byte at index 3 arrives this makes the checksum index 4, which
				// cannot be reached early.
				return this.dataLength + 5;
			}
		}

		public byte[] Data {
			get {
				return this.data;
			}
		}

		public ReturnPacket(Command command)
		{
			this.command = command;
		}

		public bool Add(byte buff)
		{
			if(this.idx == (this.packageLength - 1)) {
				if(buff == this.checksum)
					return false;
				throw new PacketFormatException("Checksum 錯誤");
			}
			switch(this.idx) {
				case 0:
					if(buff != Communicator.Header)
						throw new PacketFormatException("Header 錯誤");
					break;

				case 1:
					if(buff != Communicator.DeviceID)
						throw new PacketFormatException("DeviceID 錯誤");
					break;

				case 2:
					if(buff != ((byte)this.command))
						throw new PacketFormatException("Command 錯誤");
					break;

				case 3:
					this.dataLength = buff;
					this.data = new byte[buff];
					break;

				default:
					this.data[this.idx - 4] = buff;
					break;
			}
			this.checksum += buff;
			this.idx++;
			return true;
		}

		public override string ToString()
		{
			string tStr = "";
			tStr += string.Format("0x{0:X}", Communicator.Header) + " ";
			tStr += string.Format("0x{0:X}", Communicator.DeviceID) + " ";
			tStr += string.Format("0x{0:X}", (byte)this.command) + " ";
			tStr += string.Format("0x{0:X}", this.dataLength) + " ";
			foreach(byte b in this.data) {
				tStr += string.Format("0x{0:X}", b) + " ";
			}

			tStr += string.Format("0x{0:X}", this.checksum) + " ";
			return tStr;
		}
	}
}
