/*
 * Holds process-wide shared objects and helpers. BackupDatas packs every parameter or setup value
 * behind a four-byte header: device ID, two version bytes and data type. Encode then frames it
 * with a length and a SHA-1 digest. RecoverDatas runs Decode and checks each header byte before
 * writing values back. The setBinding overloads build WPF bindings in code, and the list and combo
 * helpers bind a control's selected value to the entry named by the control.
 */
using System;
using System.Windows;
using Norremex.Jupiter.JM1.Struct;
using Norremex.Communication;
using System.Windows.Data;
using Norremex.Languages;
using System.Windows.Controls;
using System.Security.Cryptography;

namespace Norremex
{
	class Global
	{
		public static CulturesHelper CulturesHelper = null;
		public static XmlDataProvider xmlDocument = null;
		public static CommunicationProcess commProcess = null;

		/// <summary>
		/// Created when Global is first used and never replaced, since these fields are readonly.
		/// </summary>
		public static readonly Informations Informations = new Informations();
		public static readonly Configuration Config = new Configuration();
		public static readonly UpdateInfo UpdateInfo = new UpdateInfo();

		/// <summary>
		/// Output is the 4-byte length, then the data, then the 20-byte SHA-1 of the data with
		/// Communicator.Checksum appended. So 10 data bytes become 4 + 10 + 20 = 34 bytes.
		/// BitConverter writes the length in the machine's byte order.
		/// </summary>
		private static byte[] Encode(byte[] Data)
		{
			byte[] length = BitConverter.GetBytes(Data.Length);
			byte[] target = new byte[Data.Length + 1];
			Array.Copy(Data, 0, target, 0, Data.Length);
			target[target.Length - 1] = Communicator.Checksum;

			SHA1 sha1 = new SHA1CryptoServiceProvider();
			byte[] hashed = sha1.ComputeHash(target);

			byte[] encoded = new byte[length.Length + Data.Length + hashed.Length];
			Array.Copy(length, 0, encoded, 0, length.Length);
			Array.Copy(Data, 0, encoded, length.Length, Data.Length);
			Array.Copy(hashed, 0, encoded, Data.Length + length.Length, hashed.Length);

			return encoded;
		}

		private static byte[] Decode(byte[] EncodedData)
		{
			if(EncodedData == null || EncodedData.Length < 4)
				return null;

			// The length must fit after the 4-byte prefix. For 34 bytes with length 10, the data
			// is bytes 4 to 13 and the last 20 are the digest.
			int Length = BitConverter.ToInt32(EncodedData, 0);
			if(Length < 0 || Length > EncodedData.Length - 4)
				return null;

			byte[] raw = new byte[Length];
			Array.Copy(EncodedData, 4, raw, 0, Length);

			byte[] hashed = new byte[EncodedData.Length - Length - 4];
			Array.Copy(EncodedData, raw.Length + 4, hashed, 0, hashed.Length);

			byte[] target = new byte[raw.Length + 1];
			Array.Copy(raw, 0, target, 0, raw.Length);
			target[target.Length - 1] = Communicator.Checksum;

			SHA1 sha1 = new SHA1CryptoServiceProvider();
			byte[] output = sha1.ComputeHash(target);

			// Extra or missing trailing bytes change the digest length and fail here, before the
			// byte comparison.
			if(hashed.Length != output.Length)
				return null;

			for(int i = 0; i < hashed.Length; i++) {
				if(hashed[i] != output[i])
					return null;
			}
			return raw;
		}

		public static byte[] BackupDatas(DataType dataType)
		{
			byte[] Data;
			if(dataType == DataType.Param) {
				Data = Converter.FloatArrayToByteArray(Informations.GetAllParamDataValue());
			}
			else {
				Data = Converter.FloatArrayToByteArray(Informations.GetAllSetupDataValue());
			}

			// The casts keep only one byte of each version element; RecoverDatas compares using
			// the same casts.
			byte[] DataTmp = new byte[Data.Length + 4];
			DataTmp[0] = Informations.DeviceID;
			DataTmp[1] = (byte)Informations.SwVersion[0];
			DataTmp[2] = (byte)Informations.SwVersion[1];
			DataTmp[3] = (byte)dataType;
			Array.Copy(Data, 0, DataTmp, 4, Data.Length);

			return Global.Encode(DataTmp);
		}

		public static FileRecoveryState RecoverDatas(DataType dataType, byte[] EncodedData)
		{
			byte[] Data = Global.Decode(EncodedData);
			// Checks run in the order format, device, version, data type, so the first mismatch
			// decides the state. No values are written on any failure.
			if(Data == null || Data.Length < 4)
				return FileRecoveryState.FileFormatFailed;

			if(Data[0] != Informations.DeviceID)
				return FileRecoveryState.UnSupportedDevice;

			if(Data[1] != (byte)Informations.SwVersion[0] || Data[2] != (byte)Informations.SwVersion[1])
				return FileRecoveryState.UnSupportedVersion;

			if(Data[3] != (byte)dataType)
				return FileRecoveryState.DataTypeFailed;

			byte[] Datas = new byte[Data.Length - 4];
			Array.Copy(Data, 4, Datas, 0, Data.Length - 4);

			if(dataType == DataType.Param) {
				Informations.SetAllParamDataValue(Converter.ByteArrayToFloatArray(Datas));
			}
			else {
				Informations.SetAllSetupDataValue(Converter.ByteArrayToFloatArray(Datas));
			}

			return FileRecoveryState.RecoverySuccess;
		}

		public static void setBinding(FrameworkElement element, DependencyProperty dp, Object source, string path)
		{
			Binding binding = new Binding(path);
			binding.Source = source;
			// BindingMode.Default lets the target property's metadata choose the binding
			// direction.
			binding.Mode = BindingMode.Default;
			binding.Converter = null;

			element.SetBinding(dp, binding);
		}

		public static void setBinding(FrameworkElement element, DependencyProperty dp, Object source, string path, IValueConverter converter)
		{
			Binding binding = new Binding(path);
			binding.Source = source;
			binding.Mode = BindingMode.Default;
			binding.Converter = converter;

			element.SetBinding(dp, binding);
		}

		public static void setBinding(FrameworkElement element, DependencyProperty dp, Object source, string path, BindingMode mode)
		{
			Binding binding = new Binding(path);
			binding.Source = source;
			binding.Mode = mode;
			binding.Converter = null;

			element.SetBinding(dp, binding);
		}

		public static void setBinding(FrameworkElement element, DependencyProperty dp, Object source, string path, BindingMode mode, IValueConverter converter)
		{
			Binding binding = new Binding(path);
			binding.Source = source;
			binding.Mode = mode;
			binding.Converter = converter;

			element.SetBinding(dp, binding);
		}

		public static void setMultiBinding(FrameworkElement element, DependencyProperty dp, Binding[] binding, BindingMode mode, IMultiValueConverter converter)
		{
			MultiBinding multiBinding = new MultiBinding();
			multiBinding.Mode = mode;
			multiBinding.Converter = converter;
			// Bindings are added in array order, which is the order of the values the converter
			// receives.
			for(int i = 0; i < binding.Length; i++) {
				multiBinding.Bindings.Add(binding[i]);
			}

			element.SetBinding(dp, multiBinding);
		}

		public static void setParamListBox(ListBox listBox)
		{
			// The ListBox's Name must exactly equal a Param member, or Enum.Parse throws
			// ArgumentException. The selected value binds to the UIValue path of that parameter's
			// Property.
			Property property = Informations.GetParamDataProperty((Param)Enum.Parse(typeof(Param), listBox.Name));
			Global.setBinding(listBox, ListBox.SelectedValueProperty, property, "UIValue");
		}

		public static void setParamComboBox(ComboBox comboBox)
		{
			Property property = Informations.GetParamDataProperty((Param)Enum.Parse(typeof(Param), comboBox.Name));
			Global.setBinding(comboBox, ComboBox.SelectedValueProperty, property, "UIValue");
		}

		public static void setSetupListBox(ListBox listBox)
		{
			// Same as setParamListBox, but the name is looked up among Setup members.
			Property property = Informations.GetSetupDataProperty((Setup)Enum.Parse(typeof(Setup), listBox.Name));
			Global.setBinding(listBox, ListBox.SelectedValueProperty, property, "UIValue");
		}
	}
}
