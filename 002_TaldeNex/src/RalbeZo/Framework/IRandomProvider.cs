/*
 * Gives a random integer for a range from min to max.
 */
namespace TaldeNex.RalbeZo.Framework
{
    public interface IRandomProvider
    {
        int GetNextRandom(int min, int max);
    }
}
