using System;
using System.IO;
using System.Threading;
using Norremex.Communication;
using Xunit;

namespace Norremex.Tests
{
	/// <summary>
	/// These tests share the PNP_ENTITIES variable, so they stay in one class, which xunit runs
	/// one test at a time.
	/// </summary>
	public class WmiTests
	{
		/// <summary>
		/// Each call points PNP_ENTITIES at a fresh file holding one DeviceID, tab, Name line per
		/// entity.
		/// </summary>
		static string WriteTable(params string[] entities)
		{
			string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".pnp");
			File.WriteAllLines(path, entities);
			Environment.SetEnvironmentVariable("PNP_ENTITIES", path);
			return path;
		}

		[Fact]
		public void FindSerialDevicesReturnsTheDevicesOnListedPorts()
		{
			// Finds two free ttyUSB numbers, so the first port can be created as a link and the
			// second stays absent.
			int n = 50;
			while(File.Exists("/dev/ttyUSB" + n) || File.Exists("/dev/ttyUSB" + (n + 1))) {
				n += 2;
			}
			string port = "/dev/ttyUSB" + n;
			using(SerialLine line = new SerialLine(port)) {
				string device = "USB Serial Device (COM3) (" + port + ")";
				string other = "Communications Port (COM1) (" + port + ")";
				WriteTable("USB\\VID_0483&PID_5740\\6D8A\t" + device, "ACPI\\PNP0501\\1\t" + other, "USB\\VID_0483&PID_5740\\7E9B\tUSB Serial Device (COM4) (/dev/ttyUSB" + (n + 1) + ")");

				SerialDevice[] all = Communicator.findSerialDevices();
				// The test expects the entity naming the absent port to be left out, leaving two
				// of three.
				Assert.Equal(2, all.Length);
				Assert.Equal(port, all[0].PortName);
				Assert.Equal(device, all[0].Name);
				Assert.Equal(other, all[1].Name);

				// VID_0403 matches no entity and the ACPI entity lacks the filter text, so only
				// the first remains.
				SerialDevice[] found = Communicator.findSerialDevices(new string[] { "VID_0403", "VID_0483&PID_5740" });
				Assert.Single(found);
				Assert.Equal(port, found[0].PortName);
				Assert.Equal(device, found[0].Name);
			}
		}

		[Fact]
		public void OpenOpensOnceAndTheRemovalEventFollowsTheTable()
		{
			using(SerialLine line = new SerialLine()) {
				string table = WriteTable("USB\\VID_0483\\1\tUSB Serial Device (COM5) (" + line.PortName + ")");
				ManualResetEvent removed = new ManualResetEvent(false);
				Communicator communicator = new Communicator(line.PortName, () => { }, (sender, e) => removed.Set());
				Assert.True(communicator.Open());
				Assert.False(communicator.Open());

				// With the table unchanged no removal is expected; emptying it drops the entity,
				// which the watcher should then report.
				Assert.False(removed.WaitOne(2500));
				File.WriteAllText(table, "");
				Assert.True(removed.WaitOne(5000));
				communicator.Close();
			}

			Communicator missing = new Communicator(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N")), () => { }, (sender, e) => { });
			Assert.False(missing.Open());
		}
	}
}
