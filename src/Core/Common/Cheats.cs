/*
 * Process-wide static cheat flags, both off until code sets them.
 */
namespace JALNERO.Core.Common
{
	public static class Cheats
	{
		public static bool cheatsEnable = false;
		public static bool mapReveal = false;
	}
}
