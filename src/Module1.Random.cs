internal partial class Module1
{
    /// <summary>
    /// Folds the bytes of time and of clock, lowest first, into one hash each (h * 257 + byte) and
    /// returns their XOR. The same time and clock give the same seed.
    /// </summary>
    internal static uint HashTimeAndClock(long time, int clock)
    {
        uint timeHash = 0u;
        for (int i = 0; i < 8; i++)
            timeHash = timeHash * 257u + (byte)(time >> (i * 8));
        uint clockHash = 0u;
        for (int i = 0; i < 4; i++)
            clockHash = clockHash * 257u + (byte)(clock >> (i * 8));
        return timeHash ^ clockHash;
    }

    internal static unsafe void InitializeRandom(MTRand* random, uint seed)
    {
        uint* state = random->state;
        state[0] = seed;
        for (uint i = 1u; i < 624u; i++)
            state[i] = 1812433253u * (state[i - 1] ^ (state[i - 1] >> 30)) + i;
    }

    /// <summary>
    /// MT19937's twist of all 624 words; the next word is then the first, and 624 are left.
    /// </summary>
    internal static unsafe void ReloadRandom(MTRand* random)
    {
        uint* state = random->state;
        for (int i = 0; i < 624; i++)
        {
            uint y = (state[i] & 0x80000000u) | (state[(i + 1) % 624] & 0x7FFFFFFFu);
            state[i] = state[(i + 397) % 624] ^ (y >> 1) ^ ((y & 1u) != 0u ? 0x9908B0DFu : 0u);
        }
        random->pNext = state;
        random->left = 624;
    }
}
