using System;
using Norremex.Communication;

namespace Norremex.Jupiter.JM1.Struct
{
	/// <summary>
	/// The connected device's ID, software version (major, minor) and one Property for each Param
	/// and each Setup member, in enum order.
	/// </summary>
	class Informations
	{
		public byte DeviceID = Communicator.DeviceID;
		public readonly int[] SwVersion = new int[2];

		readonly Property[] paramProperties = Informations.NewProperties(typeof(Param));
		readonly Property[] setupProperties = Informations.NewProperties(typeof(Setup));

		static Property[] NewProperties(Type items)
		{
			Property[] properties = new Property[Enum.GetValues(items).Length];
			for(int i = 0; i < properties.Length; i++) {
				properties[i] = new Property();
			}
			return properties;
		}

		static float[] GetValues(Property[] properties)
		{
			float[] values = new float[properties.Length];
			for(int i = 0; i < values.Length; i++) {
				values[i] = properties[i].UIValue;
			}
			return values;
		}

		/// <summary>
		/// Assigns the values it is given to the first items in order; the others keep theirs.
		/// </summary>
		static void SetValues(Property[] properties, float[] values)
		{
			for(int i = 0; i < values.Length && i < properties.Length; i++) {
				properties[i].UIValue = values[i];
			}
		}

		public Property GetParamDataProperty(Param param)
		{
			return this.paramProperties[(int)param];
		}

		public Property GetSetupDataProperty(Setup setup)
		{
			return this.setupProperties[(int)setup];
		}

		public float[] GetAllParamDataValue()
		{
			return Informations.GetValues(this.paramProperties);
		}

		public float[] GetAllSetupDataValue()
		{
			return Informations.GetValues(this.setupProperties);
		}

		public void SetAllParamDataValue(float[] values)
		{
			Informations.SetValues(this.paramProperties, values);
		}

		public void SetAllSetupDataValue(float[] values)
		{
			Informations.SetValues(this.setupProperties, values);
		}
	}
}
