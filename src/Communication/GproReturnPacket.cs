/*
 * Checks and collects one reply frame a byte at a time. A frame is three fixed header bytes, the
 * expected response command, a length byte, that many data bytes and a checksum.
 */
namespace Norremex.Communication
{
	class GproReturnPacket
	{
		readonly ResponseCommand command;
		int dataLength;

		byte[] data;
		byte checksum;
		int idx;

		static readonly byte[] header = { 0x48, 0x54, 0x50 }; // HTP
		static readonly byte Checksum = 0x00;

		/// <summary>
		/// 5 leading bytes, plus the data, plus the checksum: a length byte of 2 gives 8 bytes,
		/// with the checksum at index 7.
		/// </summary>
		int packageLength {
			get {
				return this.dataLength + 6;
			}
		}

		public ResponseCommand Command {
			get {
				return this.command;
			}
		}

		public byte[] Data {
			get {
				return this.data;
			}
		}

		public GproReturnPacket(ResponseCommand command)
		{
			this.command = command;
		}

		public bool Add(byte buff)
		{
			if(this.idx == (this.packageLength - 1)) {
				// The final byte must equal the byte-wrapped sum of all earlier bytes. A running
				// sum of 0x1F3 is held as 0xF3, so 0xF3 completes the frame.
				if((byte)(buff - this.checksum) == Checksum)
					return false;
				throw new PacketFormatException("Checksum 錯誤");
			} else {
				switch(idx) {
					case 0:
					case 1:
					case 2:
						if(buff != header[this.idx])
							throw new PacketFormatException("Header 錯誤");
						break;

					case 3:
						if(buff != ((byte)this.command))
							throw new PacketFormatException("Command 錯誤");
						break;

					case 4:
						this.dataLength += buff;
						this.data = new byte[buff];
						break;

					default:
						this.data[this.idx - 5] = buff;
						break;
				}
				this.checksum += buff;
				this.idx++;
				return true;
			}
		}

		public override string ToString()
		{
			string tStr = "";
			foreach(byte b in header) {
				tStr += string.Format("0x{0:X}", b) + " ";
			}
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
