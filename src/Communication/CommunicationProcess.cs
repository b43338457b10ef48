/*
 * Declares the CommunicationProcess class, which as shown has no members.
 */
namespace Norremex.Communication
{
	class CommunicationProcess
	{
	}
}
