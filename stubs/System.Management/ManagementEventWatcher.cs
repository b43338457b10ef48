// Part of the stand-in for Windows' WMI: watches the Win32_PnPEntity table (see
// ManagementObjectSearcher.cs) for entities that meet a condition and then go away.
using System.Collections.Generic;
using System.Threading;

namespace System.Management
{
	/// <summary>
	/// The watcher looks only for deleted entities, the one event class Communicator asks for.
	/// </summary>
	public class WqlEventQuery
	{
		public readonly TimeSpan WithinInterval;
		public readonly string Condition;

		public WqlEventQuery(string eventClassName, TimeSpan withinInterval, string condition)
		{
			this.WithinInterval = withinInterval;
			this.Condition = condition;
		}
	}

	public class EventArrivedEventArgs : EventArgs
	{
	}

	public delegate void EventArrivedEventHandler(object sender, EventArrivedEventArgs e);

	/// <summary>
	/// Once started, reads the table every WithinInterval and raises EventArrived for each entity
	/// that met the condition at the reading before and is gone now.
	/// </summary>
	public class ManagementEventWatcher
	{
		readonly WqlEventQuery query;
		readonly object sync = new object();
		Func<ManagementObject, bool> condition;
		HashSet<string> present;
		Timer timer;

		public event EventArrivedEventHandler EventArrived;

		public ManagementEventWatcher(WqlEventQuery query)
		{
			this.query = query;
		}

		HashSet<string> ReadPresent()
		{
			HashSet<string> keys = new HashSet<string>();
			foreach(ManagementObject entity in ManagementObject.ReadPnPEntities()) {
				if(this.condition(entity))
					keys.Add(entity.Key);
			}
			return keys;
		}

		public void Start()
		{
			lock(this.sync) {
				this.condition = new WqlCondition(this.query.Condition).Parse();
				this.present = this.ReadPresent();
				if(this.timer == null)
					this.timer = new Timer(this.Read, null, this.query.WithinInterval, this.query.WithinInterval);
			}
		}

		public void Stop()
		{
			lock(this.sync) {
				if(this.timer != null) {
					this.timer.Dispose();
					this.timer = null;
				}
			}
		}

		void Read(object state)
		{
			int removed = 0;
			lock(this.sync) {
				if(this.timer == null)
					return;
				HashSet<string> now = this.ReadPresent();
				foreach(string key in this.present) {
					if(!now.Contains(key))
						removed++;
				}
				this.present = now;
			}

			for(int i = 0; i < removed; i++) {
				EventArrivedEventHandler handler = this.EventArrived;
				if(handler != null)
					handler(this, new EventArrivedEventArgs());
			}
		}
	}
}
