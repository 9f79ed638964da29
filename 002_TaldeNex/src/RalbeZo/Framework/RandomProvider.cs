/*
 * Returns random integers with max included: min 1, max 6 yields values 1 to 6.
 */
using System;

namespace TaldeNex.RalbeZo.Framework
{
    public class RandomProvider : IRandomProvider
    {
        Random _random = new Random();

        public int GetNextRandom(int min, int max)
        {
            return _random.Next(min,max+1);
        }
    }
}
