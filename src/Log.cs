using System;

namespace Norremex
{
	enum LogMsgType
	{
		Normal,
		Warning,
		Error,
		Outgoing
	}

	class Log
	{
		public static void ToConsole(LogMsgType type, string text)
		{
			Log.ToConsole(type, text, true);
		}

		/// <summary>
		/// With newLine false the text goes on the line before, after what was last written there.
		/// </summary>
		public static void ToConsole(LogMsgType type, string text, bool newLine)
		{
			if(newLine) {
				Console.WriteLine();
				Console.Write("[" + type + "] " + text);
			}
			else {
				Console.Write(" " + text);
			}
		}
	}
}
