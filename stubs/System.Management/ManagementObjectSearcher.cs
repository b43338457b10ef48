// Stand-in for Windows' WMI (System.Management) where the OS isn't Windows. Win32_PnPEntity is the
// text file that the PNP_ENTITIES environment variable names: one entity a line, its DeviceID, a
// tab, its Name. No variable or no file is an empty table.
using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace System.Management
{
	public class ManagementScope
	{
		public ManagementScope(string path)
		{
		}
	}

	public class ObjectQuery
	{
		public string QueryString;

		public ObjectQuery(string queryString)
		{
			this.QueryString = queryString;
		}
	}

	public class ManagementObject
	{
		readonly Dictionary<string, object> properties = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

		internal ManagementObject(string deviceID, string name)
		{
			this.properties["DeviceID"] = deviceID;
			this.properties["Name"] = name;
		}

		public object this[string propertyName] {
			get {
				object value;
				return this.properties.TryGetValue(propertyName, out value) ? value : null;
			}
		}

		internal string Key {
			get {
				return this["DeviceID"] + "\t" + this["Name"];
			}
		}

		/// <summary>
		/// Reads the whole table again on each call.
		/// </summary>
		internal static List<ManagementObject> ReadPnPEntities()
		{
			List<ManagementObject> entities = new List<ManagementObject>();
			string path = Environment.GetEnvironmentVariable("PNP_ENTITIES");
			if(string.IsNullOrEmpty(path) || !File.Exists(path))
				return entities;

			foreach(string line in File.ReadAllLines(path)) {
				int tab = line.IndexOf('\t');
				if(tab >= 0)
					entities.Add(new ManagementObject(line.Substring(0, tab), line.Substring(tab + 1)));
			}
			return entities;
		}
	}

	public class ManagementObjectCollection : IEnumerable, IDisposable
	{
		readonly List<ManagementObject> objects;

		internal ManagementObjectCollection(List<ManagementObject> objects)
		{
			this.objects = objects;
		}

		public IEnumerator GetEnumerator()
		{
			return this.objects.GetEnumerator();
		}

		// The table is read in full by Get, so there is nothing to release.
		public void Dispose()
		{
		}
	}

	public class ManagementObjectSearcher : IDisposable
	{
		readonly ObjectQuery query;

		public ManagementObjectSearcher(ManagementScope scope, ObjectQuery query)
		{
			this.query = query;
		}

		public void Dispose()
		{
		}

		/// <summary>
		/// Runs "SELECT * FROM Win32_PnPEntity WHERE condition" over the table.
		/// </summary>
		public ManagementObjectCollection Get()
		{
			WqlCondition select = new WqlCondition(this.query.QueryString);
			select.Expect("SELECT");
			select.Expect("*");
			select.Expect("FROM");
			bool isPnPEntity = string.Equals(select.Next(), "Win32_PnPEntity", StringComparison.OrdinalIgnoreCase);
			select.Expect("WHERE");
			Func<ManagementObject, bool> condition = select.Parse();

			List<ManagementObject> found = new List<ManagementObject>();
			if(isPnPEntity) {
				foreach(ManagementObject entity in ManagementObject.ReadPnPEntities()) {
					if(condition(entity))
						found.Add(entity);
				}
			}
			return new ManagementObjectCollection(found);
		}
	}
}
