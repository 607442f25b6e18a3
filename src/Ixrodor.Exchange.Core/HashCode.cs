namespace Ixrodor.Exchange.Core
{
    public static class HashCode
    {
        public static int Combine(int h1, int h2)
        {
            unchecked
            {
                // This is h1 * 33 XOR h2, wrapping on overflow: Combine(1, 2) = 33 ^ 2 = 35.
                return ((h1 << 5) + h1) ^ h2;
            }
        }
    }
}
