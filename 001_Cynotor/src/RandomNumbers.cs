/*
 * Keeps one shared Random: both NextNumber overloads create it on first use with a default seed,
 * while Seed(int) replaces it to give repeatable sequences.
 */
using System;

static class RandomNumbers
{
    static Random r;

    internal static int NextNumber()
    {
        if (r == null)
        {
            Seed();
        }
        return r.Next();
    }

    internal static int NextNumber(int ceiling)
    {
        if (r == null)
        {
            Seed();
        }
        return r.Next(ceiling);
    }

    internal static void Seed()
    {
        r = new Random();
    }
    internal static void Seed(int seed)
    {
        r = new Random(seed);
    }
}
