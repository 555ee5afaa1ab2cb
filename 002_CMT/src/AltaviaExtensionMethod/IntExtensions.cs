/*
 * Adds an int extension that is true for zero and for every negative value.
 */
namespace AltaviaExtensionMethod
{
	public static class IntExtensions
	{
		/// <summary>0 以下か</summary>
		public static bool IsZeroUnder(this int value)
		{
			return value <= 0;
		}
	}
}
