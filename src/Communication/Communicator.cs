/*
 * Talks to a device over one serial port at 115200 baud and 8 data bits. It lists COM devices by
 * matching WMI Win32_PnPEntity names against SerialPort.GetPortNames. Open must succeed before any
 * command: it opens the port, starts a WMI watcher for removal of this port's PnP entity, and
 * clears both buffers. CMD and Gpro_CMD write a request packet, then feed reply bytes one at a
 * time into a return packet until it reports completion. When a command gives up, they invoke the
 * constructor's delegate and return null.
 */
using System;
using System.Management;
using System.IO.Ports;
using System.Collections.Generic;

namespace Norremex.Communication
{
	class Communicator
	{
		public delegate void CommunicatorDelegateDefine();
		/// <summary>
		/// Invoked when a command ends in IOException or InvalidOperationException, or after all
		/// attempts fail. It takes no arguments, so the receiver learns only that communication
		/// failed.
		/// </summary>
		public CommunicatorDelegateDefine commDelegateObj;

		public static readonly byte Header = 0x3F;
		/// <summary>
		/// Global's backup encoding also appends this byte to the payload before hashing, so
		/// changing it makes earlier backups fail verification.
		/// </summary>
		public static readonly byte Checksum = 0x47;

		public static readonly byte DeviceID = 0x9D;

		public bool IsOpen {
			get {
				return this.Comport.IsOpen;
			}
		}

		public string PortName {
			get {
				return this.Comport.PortName;
			}
			set {
				this.Comport.PortName = value;
			}
		}

		/// <summary>
		/// Prepares a value for a single-quoted WQL literal by doubling backslashes and escaping
		/// quotes, so a\b becomes a\\b and O'x becomes O\'x. Null becomes an empty string.
		/// </summary>
		private static string EscapeWql(string value)
		{
			if(value == null)
				return "";
			return value.Replace("\\", "\\\\").Replace("'", "\\'");
		}

		// Find Device Port
		public static SerialDevice[] findSerialDevices()
		{
			// A single empty ID gives DeviceID LIKE '%%', which matches any DeviceID, so every
			// entity named with a COM port is considered.
			return Communicator.findSerialDevices(new string[] { "" });
		}

		/// <summary>
		/// Returns one SerialDevice per PnP entity whose DeviceID contains any given ID and whose
		/// name holds a parenthesised port that GetPortNames reports. The first array element
		/// starts the filter, so at least one is needed.
		/// </summary>
		public static SerialDevice[] findSerialDevices(string[] deviceIDs)
		{
			List<SerialDevice> serialDevices = new List<SerialDevice>();
			string[] portNameArray = SerialPort.GetPortNames();
			ManagementScope msScope = new ManagementScope(@"\\.\ROOT\cimv2");

			// IDs {A, B} give DeviceID LIKE '%A%' OR DeviceID LIKE '%B%'. The query then wraps
			// this in parentheses so the OR stays separate from the Name test.
			string filter = "DeviceID LIKE '%" + EscapeWql(deviceIDs[0]) + "%'";
			for(int i = 1; i < deviceIDs.Length; i++) {
				filter += " OR DeviceID LIKE '%" + EscapeWql(deviceIDs[i]) + "%'";
			}
			ObjectQuery objectQuery = new ObjectQuery("SELECT * FROM Win32_PnPEntity WHERE Name LIKE '%(COM%)' AND ( " + filter + " )");

			ManagementObjectSearcher objSearcher = new ManagementObjectSearcher(msScope, objectQuery);
			ManagementObjectCollection objCollection = objSearcher.Get();

			if(portNameArray != null && objCollection != null) {
				foreach(ManagementObject obj in objCollection) {
					if(obj["Name"] != null) {
						foreach(string portName in portNameArray) {
							// Matching with the parentheses keeps COM1 from matching an entity
							// named (COM10). The break records each entity once, under the first
							// matching port.
							if(obj["Name"].ToString().Contains("(" + portName + ")")) {
								Log.ToConsole(LogMsgType.Normal, " portName " + obj["Name"] + " " + portName + " >>  " + obj["DeviceID"]);
								serialDevices.Add(new SerialDevice(portName, obj["Name"].ToString()));
								break;
							}
						}
					}
				}
			}
			objCollection.Dispose();
			objSearcher.Dispose();
			return serialDevices.ToArray();
		}

		public Communicator(string PortName, CommunicatorDelegateDefine commDelegateObj, EventArrivedEventHandler DeviceRemoveEvent) :
			this(new SerialPort(PortName), commDelegateObj, DeviceRemoveEvent)
		{
		}

		SerialPort Comport;
		public Communicator(SerialPort Comport, CommunicatorDelegateDefine commDelegateObj, EventArrivedEventHandler DeviceRemoveEvent)
		{
			this.Comport = Comport;
			this.Comport.BaudRate = 115200;
			this.Comport.DataBits = 8;
			this.commDelegateObj = commDelegateObj;

			// Polls every 2 seconds for deleted entities whose name ends in this port's name. The
			// name is read here, so a later PortName change does not alter what is watched.
			WqlEventQuery removeQuery = new WqlEventQuery("__InstanceDeletionEvent", TimeSpan.FromSeconds(2), "TargetInstance ISA 'Win32_PnPEntity' AND TargetInstance.Name LIKE '%(" + EscapeWql(Comport.PortName) + ")'");
			this.removal = new ManagementEventWatcher(removeQuery);
			removal.EventArrived += DeviceRemoveEvent;
		}

		ManagementEventWatcher removal;

		public bool Open()
		{
			Log.ToConsole(LogMsgType.Normal, "***** 開啟comport *****");
			if(Comport.IsOpen) {
				Log.ToConsole(LogMsgType.Warning, "開啟comport: 早已開啟!!!!");
				return false;
			}
			try {
				this.Comport.Open();
				Log.ToConsole(LogMsgType.Normal, "開始啟用偵測裝置移除事件");
				this.removal.Start();
				Log.ToConsole(LogMsgType.Normal, "啟用偵測裝置移除事件");
				this.DiscardBuffer();
				Log.ToConsole(LogMsgType.Normal, "***** 開啟comport完成 *****");
				return true;
			}
			catch(Exception ex) {
				Log.ToConsole(LogMsgType.Error, "開啟comport失敗: " + ex.Message + "\n" + ex.StackTrace);
				// Close stops the watcher and closes the port if it opened, so a failed start
				// leaves neither running. Anything Close throws is only logged.
				try {
					Close();
				}
				catch(Exception) {
					Log.ToConsole(LogMsgType.Normal, "Exception at Communicator.Open()");
				}
			}
			return false;
		}

		public void Close()
		{
			Log.ToConsole(LogMsgType.Normal, "***** 關閉comport *****");
			try {
				this.removal.Stop();
				Log.ToConsole(LogMsgType.Normal, "停用偵測裝置移除事件");
				if(!this.Comport.IsOpen) {
					Log.ToConsole(LogMsgType.Warning, "關閉comport: 根本沒開啟!!!!");
					return;
				}
				this.Comport.Close();
				Log.ToConsole(LogMsgType.Normal, "***** 關閉comport完成 *****");
			}
			catch(System.IO.IOException ex) {
				Log.ToConsole(LogMsgType.Error, "關閉comport失敗: " + ex.Message);
			}
		}

		public byte[] Gpro_CMD(Command command)
		{
			return Gpro_CMD(command, new byte[0]);
		}

		public byte[] Gpro_CMD(Command command, byte[] tData)
		{
			return Gpro_CMD(command, tData, 0, tData.Length);
		}

		public byte[] Gpro_CMD(Command command, byte[] tData, int offset, int count)
		{
			// Up to 3 attempts. IOException and InvalidOperationException end at once with the
			// delegate and null. Framing errors and timeouts clear the buffers and retry, and
			// other exceptions retry without clearing.
			for(int i = 0; i < 3; i++) {
				try {
					GproSendPacket sendPacket = new GproSendPacket(command, tData, offset, count);
					Log.ToConsole(LogMsgType.Outgoing, "傳送 " + command + " >> " + sendPacket);
					this.Gpro_SendThroughSerialPort(sendPacket);
					Log.ToConsole(LogMsgType.Outgoing, "完成", false);
					// The reply kind is looked up by name, so each Command used here needs a
					// same-named ResponseCommand. Otherwise Enum.Parse throws after sending, and
					// the general catch counts that as a failed attempt.
					ResponseCommand r_command = (ResponseCommand)Enum.Parse(typeof(ResponseCommand), command.ToString());
					GproReturnPacket returnPacket = this.Gpro_ReceiveThroughSerialPort(r_command);
					Log.ToConsole(LogMsgType.Outgoing, "回應 " + r_command + " >> " + returnPacket);
					Log.ToConsole(LogMsgType.Outgoing, "-------------------------------------------------------------------");
					return returnPacket.Data;
				}
				catch(System.IO.IOException ex) {
					Log.ToConsole(LogMsgType.Error, "傳送詢問: " + command + " 時，返回IOException: " + ex.Message);
					this.commDelegateObj.Invoke();
					return null;
				}
				catch(InvalidOperationException ex) {
					Log.ToConsole(LogMsgType.Error, "傳送詢問: " + command + " 時，返回InvalidOperationException: " + ex.Message);
					this.commDelegateObj.Invoke();
					return null;
				}
				catch(PacketFormatException ex) {
					Log.ToConsole(LogMsgType.Error, "傳送詢問: " + command + " 時，返回PacketFormatException: " + ex.Message);
					this.DiscardBuffer();
					continue;
				}
				catch(TimeoutException ex) {
					Log.ToConsole(LogMsgType.Error, "傳送詢問: " + command + " 時，返回TimeoutException: " + ex.Message);
					this.DiscardBuffer();
					continue;
				}
				catch(Exception ex) {
					Log.ToConsole(LogMsgType.Error, "傳送詢問: " + command + " 時，返回 Exception: " + ex.Message);
					continue;
				}
			}
			this.commDelegateObj.Invoke();
			return null;
		}

		private void Gpro_SendThroughSerialPort(GproSendPacket sendPacket)
		{
			this.Comport.WriteTimeout = 1000;
			byte[] data = sendPacket.Packet;
			this.Comport.Write(data, 0, data.Length);
		}

		private GproReturnPacket Gpro_ReceiveThroughSerialPort(ResponseCommand r_command)
		{
			this.Comport.ReadTimeout = 1000;
			GproReturnPacket returnPacket = new GproReturnPacket(r_command);

			// Add does all parsing and returns false once the checksum byte is accepted. The 1000
			// ms timeout applies to each byte, not to the whole reply.
			while(returnPacket.Add((byte)this.Comport.ReadByte())) {
			}

			return returnPacket;
		}

		public byte[] CMD(Command command)
		{
			return CMD(command, new byte[0]);
		}

		public byte[] CMD(Command command, byte[] tData)
		{
			return CMD(command, tData, 0, tData.Length);
		}

		public byte[] CMD(Command command, byte[] tData, int offset, int count)
		{
			// Same policy as Gpro_CMD, but with up to 4 attempts, SendPacket/ReturnPacket framing
			// and a 2000 ms per-byte read timeout.
			for(int i = 0; i < 4; i++) {
				try {
					SendPacket sendPacket = new SendPacket(command, tData, offset, count);
					Log.ToConsole(LogMsgType.Outgoing, "傳送 " + command + " >> " + sendPacket);
					this.SendThroughSerialPort(sendPacket);
					Log.ToConsole(LogMsgType.Outgoing, "完成", false);
					ReturnPacket returnPacket = this.ReceiveThroughSerialPort(command);
					Log.ToConsole(LogMsgType.Outgoing, "回應 " + command + " >> " + returnPacket);
					Log.ToConsole(LogMsgType.Outgoing, "-------------------------------------------------------------------");
					return returnPacket.Data;
				}
				catch(System.IO.IOException ex) {
					Log.ToConsole(LogMsgType.Error, "傳送詢問: " + command + " 時，返回IOException: " + ex.Message);
					this.commDelegateObj.Invoke();
					return null;
				}
				catch(InvalidOperationException ex) {
					Log.ToConsole(LogMsgType.Error, "傳送詢問: " + command + " 時，返回InvalidOperationException: " + ex.Message);
					this.commDelegateObj.Invoke();
					return null;
				}
				catch(PacketFormatException ex) {
					Log.ToConsole(LogMsgType.Error, "傳送詢問: " + command + " 時，返回PacketFormatException: " + ex.Message);
					this.DiscardBuffer();
					continue;
				}
				catch(TimeoutException ex) {
					Log.ToConsole(LogMsgType.Error, "傳送詢問: " + command + " 時，返回TimeoutException: " + ex.Message);
					this.DiscardBuffer();
					continue;
				}
				catch(Exception ex) {
					Log.ToConsole(LogMsgType.Error, "傳送詢問: " + command + " 時，返回 Exception: " + ex.Message);
					continue;
				}
			}
			this.commDelegateObj.Invoke();
			return null;
		}

		/// <summary>
		/// Exceptions are ignored because this runs inside catch blocks, and an error from a closed
		/// or removed port would otherwise escape the retry loop.
		/// </summary>
		private void DiscardBuffer()
		{
			try {
				this.Comport.DiscardOutBuffer();
				this.Comport.DiscardInBuffer();
			}
			catch(Exception) {
			}
		}

		private void SendThroughSerialPort(SendPacket sendPacket)
		{
			this.Comport.WriteTimeout = 1000;
			byte[] data = sendPacket.Packet;
			this.Comport.Write(data, 0, data.Length);
		}

		private ReturnPacket ReceiveThroughSerialPort(Command command)
		{
			this.Comport.ReadTimeout = 2000;
			ReturnPacket returnPacket = new ReturnPacket(command);

			while(returnPacket.Add((byte)this.Comport.ReadByte())) {
			}

			return returnPacket;
		}
	}
}
