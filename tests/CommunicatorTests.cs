/*
 * Plays the device end of a SerialLine in a background task that checks each request and writes
 * replies from SerialLine.Frame, while CMD or Gpro_CMD blocks on the program end; awaiting the
 * task afterwards surfaces its asserts.
 */
using System.Threading.Tasks;
using Norremex.Communication;
using Xunit;

namespace Norremex.Tests
{
	public class CommunicatorTests
	{
		static readonly byte[] cmdHeader = { 0x3F, 0x9D };
		static readonly byte[] gproReplyHeader = { 0x48, 0x54, 0x50 };

		[Fact]
		public async Task CmdSendsTheFrameAndReturnsTheReplysData()
		{
			using(SerialLine line = new SerialLine()) {
				Communicator communicator = new Communicator(line.PortName, () => { }, (sender, e) => { });
				Assert.True(communicator.Open());
				Task device = Task.Run(() => {
					// 0x3F+0x9D+0x02+0x02+0x01+0x02 is 0xE3, and 0xE3+0x47 wraps to 0x2A, matching
					// the seed 0x47 that the reply frames use.
					Assert.Equal(new byte[] { 0x3F, 0x9D, 0x02, 0x02, 0x01, 0x02, 0x2A }, line.Read(7));
					line.Write(SerialLine.Frame(cmdHeader, 0x47, 0x02, 0x05, 0x06));
				});

				// Offset 1 and count 2 send only 0x01 0x02.
				byte[] data = communicator.CMD(Command.WriteParam, new byte[] { 0x09, 0x01, 0x02, 0x03 }, 1, 2);
				await device;
				communicator.Close();
				Assert.Equal(new byte[] { 0x05, 0x06 }, data);
			}
		}

		[Fact]
		public async Task CmdRetriesABadChecksumAndGivesUpOnASilentDevice()
		{
			using(SerialLine line = new SerialLine()) {
				int failures = 0;
				Communicator communicator = new Communicator(line.PortName, () => failures++, (sender, e) => { });
				Assert.True(communicator.Open());
				Task device = Task.Run(() => {
					line.Read(5);
					byte[] badChecksum = SerialLine.Frame(cmdHeader, 0x47, 0x01, 0x11);
					// A wrong checksum is expected to make CMD resend the five-byte request and
					// take the second reply.
					badChecksum[badChecksum.Length - 1]++;
					line.Write(badChecksum);
					line.Read(5);
					line.Write(SerialLine.Frame(cmdHeader, 0x47, 0x01, 0x22));
				});

				Assert.Equal(new byte[] { 0x22 }, communicator.CMD(Command.ReadParam));
				await device;
				Assert.Equal(0, failures);

				// Nothing answers here, so CMD should return null and call the first callback
				// once.
				Assert.Null(communicator.CMD(Command.ReadSetup));
				Assert.Equal(1, failures);
				communicator.Close();
			}
		}

		[Fact]
		public async Task GproCmdSendsTheGproFrameAndRetriesAWrongHeader()
		{
			using(SerialLine line = new SerialLine()) {
				Communicator communicator = new Communicator(line.PortName, () => { }, (sender, e) => { });
				Assert.True(communicator.Open());
				Task device = Task.Run(() => {
					// Gpro checksum, seed 0: 0x4D+0x54+0x50+0x03+0x01+0x07 is 0xFC.
					byte[] request = { 0x4D, 0x54, 0x50, 0x03, 0x01, 0x07, 0xFC };
					Assert.Equal(request, line.Read(7));
					// This reply carries the request's header, not 0x48 0x54 0x50, so the same
					// request must come again.
					line.Write(SerialLine.Frame(new byte[] { 0x4D, 0x54, 0x50 }, 0x00, 0x03, 0xAA, 0xBB));
					Assert.Equal(request, line.Read(7));
					line.Write(SerialLine.Frame(gproReplyHeader, 0x00, 0x03, 0xAA, 0xBB));
				});

				byte[] data = communicator.Gpro_CMD(Command.ReadSetup, new byte[] { 0x07 });
				await device;
				communicator.Close();
				Assert.Equal(new byte[] { 0xAA, 0xBB }, data);
			}
		}

		[Fact]
		public void GproReturnPacketChecksItsFrame()
		{
			GproReturnPacket empty = new GproReturnPacket(ResponseCommand.ReadParam);
			foreach(byte b in new byte[] { 0x48, 0x54, 0x50, 0x01, 0x00 }) {
				Assert.True(empty.Add(b));
			}
			// 0x48+0x54+0x50+0x01+0x00 is 0xED, so this byte ends the frame and Add returns false.
			Assert.False(empty.Add(0xED));
			Assert.Empty(empty.Data);
			Assert.StartsWith("0x48 0x54 0x50 0x1 0x0 ", empty.ToString());

			GproReturnPacket wrongCommand = new GproReturnPacket(ResponseCommand.ReadParam);
			foreach(byte b in gproReplyHeader) {
				wrongCommand.Add(b);
			}
			Assert.Throws<PacketFormatException>(() => wrongCommand.Add(0x02));
		}
	}
}
