using System;

namespace Obsalin
{
    public class RandomGenerator
    {
        private static readonly Random Random = new Random();

        public int RandomNumber(int min, int max)
        {
            return Random.Next(min, max + 1);
        }
    }
}
