namespace CoreFramework
{
	public static class MathsUtils
	{
		/// <summary>
		/// Wrap-around modulo: the result lies in [0, n) for a positive n, so -1 mod 3 is 2.
		/// </summary>
		public static int Mod(this int a, int n)
		{
			return ((a % n) + n) % n;
		}

		public static float Mod(float a, float n)
		{
			return ((a % n) + n) % n;
		}
	}
}
