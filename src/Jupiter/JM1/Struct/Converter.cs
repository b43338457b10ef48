/*
 * Converts between float arrays and their raw bytes; the byte-to-float direction takes
 * bytes.Length / 4 values, so 10 bytes yield two floats and the last two bytes are dropped.
 */
using System;

namespace Norremex.Jupiter.JM1.Struct
{
	/// <summary>
	/// Four bytes a float, in BitConverter's order.
	/// </summary>
	class Converter
	{
		public static byte[] FloatArrayToByteArray(float[] values)
		{
			byte[] bytes = new byte[values.Length * 4];
			for(int i = 0; i < values.Length; i++) {
				Array.Copy(BitConverter.GetBytes(values[i]), 0, bytes, i * 4, 4);
			}
			return bytes;
		}

		public static float[] ByteArrayToFloatArray(byte[] bytes)
		{
			float[] values = new float[bytes.Length / 4];
			for(int i = 0; i < values.Length; i++) {
				values[i] = BitConverter.ToSingle(bytes, i * 4);
			}
			return values;
		}
	}
}
