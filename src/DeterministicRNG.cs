/// <summary>
/// A seeded generator (SplitMix64): the same seed gives the same sequence on every machine.
/// </summary>
public class DeterministicRNG
{
    private ulong state;

    public DeterministicRNG(ulong seed)
    {
        state = seed;
    }

    /// <summary>0 &lt;= n &lt; maxExclusive.</summary>
    public int NextInt(int maxExclusive)
    {
        ulong z = state += 0x9E3779B97F4A7C15UL;
        z = (z ^ (z >> 30)) * 0xBF58476D1CE4E5B9UL;
        z = (z ^ (z >> 27)) * 0x94D049BB133111EBUL;
        return (int)((z ^ (z >> 31)) % (ulong)maxExclusive);
    }
}
