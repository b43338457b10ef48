/*
 * Checks the float byte conversion and Informations' ordered, partial value updates and change
 * notifications.
 */
using Norremex.Jupiter.JM1.Struct;
using Xunit;

namespace Norremex.Tests
{
	public class DataTests
	{
		[Fact]
		public void ConverterRoundTripsFloats()
		{
			// Includes a negative value, zero and float.MaxValue; four bytes each must restore
			// every value exactly.
			float[] values = { 1.5f, -0.25f, 0f, -12345.678f, float.MaxValue };
			byte[] bytes = Converter.FloatArrayToByteArray(values);
			Assert.Equal(values.Length * 4, bytes.Length);
			Assert.Equal(values, Converter.ByteArrayToFloatArray(bytes));
		}

		[Fact]
		public void InformationsSetsAndGetsValuesInEnumOrder()
		{
			Informations informations = new Informations();
			informations.SetAllParamDataValue(new float[] { 1f, 2f, 3f });
			informations.SetAllSetupDataValue(new float[] { 4f, 5f, 6f });
			Assert.Equal(new float[] { 1f, 2f, 3f }, informations.GetAllParamDataValue());
			Assert.Equal(new float[] { 4f, 5f, 6f }, informations.GetAllSetupDataValue());
			Assert.Equal(2f, informations.GetParamDataProperty(Param.Offset).UIValue);

			string changed = null;
			informations.GetSetupDataProperty(Setup.Address).PropertyChanged += (sender, e) => changed = e.PropertyName;
			// A one-value array updates only Address, the first Setup member, and raises
			// PropertyChanged with the name UIValue; Mode and Unit keep 5 and 6.
			informations.SetAllSetupDataValue(new float[] { 7f });
			Assert.Equal("UIValue", changed);
			// An empty array changes no Param item.
			informations.SetAllParamDataValue(new float[0]);
			Assert.Equal(new float[] { 7f, 5f, 6f }, informations.GetAllSetupDataValue());
			Assert.Equal(new float[] { 1f, 2f, 3f }, informations.GetAllParamDataValue());
		}
	}
}
