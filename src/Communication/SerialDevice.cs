/*
 * Holds a serial port's name and a device display name, both fixed by the constructor.
 */
namespace Norremex.Communication
{
	class SerialDevice
	{
		readonly string portName;
		readonly string name;

		public string PortName {
			get {
				return this.portName;
			}
		}

		public string Name {
			get {
				return this.name;
			}
		}

		public SerialDevice(string portName, string name)
		{
			this.portName = portName;
			this.name = name;
		}
	}
}
