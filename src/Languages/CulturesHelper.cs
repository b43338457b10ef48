/*
 * Declares the CulturesHelper class in Languages; it holds no members.
 */
namespace Norremex.Languages
{
	class CulturesHelper
	{
	}
}
