/*
 * Declares an internal class whose static Initialize method and public constructor have empty
 * bodies and are marked never to be inlined.
 */
using System.Runtime.CompilerServices;

namespace Bootstrap
{
	internal class Bootstrapper
	{
		private static bool initialized;

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void Initialize()
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public Bootstrapper()
		{
		}
	}
}
