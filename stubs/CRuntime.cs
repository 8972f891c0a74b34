// Stand-in for the C runtime the module was compiled against: operator new, free, calloc,
// _time64 and clock, handed on to .NET's native memory and clocks.
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

internal partial class Module1
{
    // Throws OutOfMemoryException when the block can't be had.
    internal static unsafe void* @new(ulong size)
    {
        return NativeMemory.Alloc((nuint)size);
    }

    internal static unsafe void free(void* block)
    {
        NativeMemory.Free(block);
    }

    internal static unsafe void* calloc(ulong count, ulong size)
    {
        return NativeMemory.AllocZeroed((nuint)count, (nuint)size);
    }

    internal static unsafe long _time64(long* timer)
    {
        long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        if (timer != null)
            *timer = now;
        return now;
    }

    internal static int clock()
    {
        return (int)(DateTime.Now - Process.GetCurrentProcess().StartTime).TotalMilliseconds;
    }
}
