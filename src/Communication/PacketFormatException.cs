/*
 * Thrown by ReturnPacket.Add when a received byte breaks the expected frame.
 */
using System;

namespace Norremex.Communication
{
	class PacketFormatException : Exception
	{
		public PacketFormatException(string message) : base(message)
		{
		}
	}
}
