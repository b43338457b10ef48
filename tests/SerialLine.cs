using System;
using System.Diagnostics;
using System.IO;
using System.IO.Ports;
using System.Threading;

namespace Norremex.Tests
{
	/// <summary>
	/// A pair of linked pseudo-terminals made by socat: PortName is the end for the program, and the
	/// test plays the device on the other end.
	/// </summary>
	class SerialLine : IDisposable
	{
		public readonly string PortName;
		readonly Process socat;
		readonly SerialPort device;

		public SerialLine() : this(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N")))
		{
		}

		public SerialLine(string portName)
		{
			this.PortName = portName;
			string devicePath = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
			this.socat = Process.Start(new ProcessStartInfo("socat", "pty,raw,echo=0,link=" + portName + " pty,raw,echo=0,link=" + devicePath) { UseShellExecute = false });
			for(int i = 0; i < 100 && !(File.Exists(portName) && File.Exists(devicePath)); i++) {
				Thread.Sleep(50);
			}
			this.device = new SerialPort(devicePath, 115200);
			this.device.ReadTimeout = 5000;
			this.device.Open();
		}

		public byte[] Read(int count)
		{
			byte[] bytes = new byte[count];
			for(int i = 0; i < count; i++) {
				bytes[i] = (byte)this.device.ReadByte();
			}
			return bytes;
		}

		public void Write(byte[] bytes)
		{
			this.device.Write(bytes, 0, bytes.Length);
		}

		/// <summary>
		/// A frame: the header, the command, the length, the data, then the sum of every earlier
		/// byte and checksum, modulo 256.
		/// </summary>
		public static byte[] Frame(byte[] header, byte checksum, byte command, params byte[] data)
		{
			byte[] frame = new byte[header.Length + data.Length + 3];
			header.CopyTo(frame, 0);
			frame[header.Length] = command;
			frame[header.Length + 1] = (byte)data.Length;
			data.CopyTo(frame, header.Length + 2);
			for(int i = 0; i < frame.Length - 1; i++) {
				checksum += frame[i];
			}
			frame[frame.Length - 1] = checksum;
			return frame;
		}

		public void Dispose()
		{
			this.device.Close();
			this.socat.Kill();
			this.socat.WaitForExit();
		}
	}
}
