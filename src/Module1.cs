/*
 * Lets unmanaged structures refer to managed objects, and supplies low-level helpers for strings,
 * allocation and barcode decoding arithmetic. Each handle struct stores a GCHandle as a 64-bit
 * value in its first 8 bytes. Its functions must run in the order Alloc, then Set or Get, then
 * Free: Alloc creates an empty handle, Set and Get replace and read the managed object, and Free
 * releases the handle and zeroes the slot. The string and string-list functions forward to shared
 * implementations. The allocators size element arrays with an overflow guard before choosing @new
 * or AllocateLargeBlock. The remaining functions are self-contained integer routines for width
 * encoding, signature checks, combination indexing and zbar and QR arithmetic.
 */
using System;
using System.IO;
using System.Media;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Threading;

internal partial class Module1
{
    /// <summary>
    /// Reads the 64-bit slot back into a GCHandle and casts its target. The result is null while
    /// nothing has been set, and the cast throws InvalidCastException if the slot holds another
    /// type. The slot must have gone through AllocUdpClientHandle first: after FreeUdpClientHandle
    /// it holds 0, and GCHandle.FromIntPtr throws on a zero pointer.
    /// </summary>
    internal static unsafe UdpClient GetUdpClient(UdpClientHandle* handle)
    {
        GCHandle gcHandle = GCHandle.FromIntPtr(new IntPtr(*(long*)handle));
        return (UdpClient)gcHandle.Target;
    }

    /// <summary>
    /// Replaces the target of the existing GCHandle rather than allocating a new one, so one slot
    /// can hold successive clients. The earlier client is no longer kept alive by the handle, but
    /// it is not disposed here. The same pointer is returned so calls can be chained.
    /// </summary>
    internal static unsafe UdpClientHandle* SetUdpClient(UdpClientHandle* handle, UdpClient value)
    {
        GCHandle gcHandle = GCHandle.FromIntPtr(new IntPtr(*(long*)handle));
        gcHandle.Target = value;
        return handle;
    }

    /// <summary>
    /// Frees the GCHandle so the GC may collect the target, then zeroes the slot. Calling Free a
    /// second time, or calling Get or Set afterwards, passes 0 to GCHandle.FromIntPtr, which
    /// throws.
    /// </summary>
    internal static unsafe void FreeUdpClientHandle(UdpClientHandle* handle)
    {
        GCHandle gcHandle = GCHandle.FromIntPtr(new IntPtr(*(long*)handle));
        gcHandle.Free();
        *(long*)handle = 0L;
    }

    /// <summary>
    /// Allocates a normal, unpinned GCHandle with a null target and overwrites whatever the slot
    /// held. It must therefore run once per slot, before any Get, Set or Free; a handle already in
    /// the slot would be lost without being freed.
    /// </summary>
    internal static unsafe UdpClientHandle* AllocUdpClientHandle(UdpClientHandle* handle)
    {
        *(long*)handle = GCHandle.ToIntPtr(GCHandle.Alloc(null)).ToInt64();
        return handle;
    }

    /// <summary>
    /// Uses the same slot scheme as the UdpClient functions, here holding a TcpClient. The byte
    /// array, wait handle, socket events, sound player and stream groups below follow the same
    /// Alloc, Set or Get, Free order.
    /// </summary>
    internal static unsafe TcpClient GetTcpClient(TcpClientHandle* handle)
    {
        GCHandle gcHandle = GCHandle.FromIntPtr(new IntPtr(*(long*)handle));
        return (TcpClient)gcHandle.Target;
    }

    internal static unsafe TcpClientHandle* SetTcpClient(TcpClientHandle* handle, TcpClient value)
    {
        GCHandle gcHandle = GCHandle.FromIntPtr(new IntPtr(*(long*)handle));
        gcHandle.Target = value;
        return handle;
    }

    internal static unsafe void FreeTcpClientHandle(TcpClientHandle* handle)
    {
        GCHandle gcHandle = GCHandle.FromIntPtr(new IntPtr(*(long*)handle));
        gcHandle.Free();
        *(long*)handle = 0L;
    }

    internal static unsafe TcpClientHandle* AllocTcpClientHandle(TcpClientHandle* handle)
    {
        *(long*)handle = GCHandle.ToIntPtr(GCHandle.Alloc(null)).ToInt64();
        return handle;
    }

    /// <summary>
    /// The handle keeps the array alive but does not pin it, so the GC may still move it. What
    /// comes back is the managed array reference itself.
    /// </summary>
    internal static unsafe byte[] GetByteArray(ByteArrayHandle* handle)
    {
        GCHandle gcHandle = GCHandle.FromIntPtr(new IntPtr(*(long*)handle));
        return (byte[])gcHandle.Target;
    }

    internal static unsafe ByteArrayHandle* SetByteArray(ByteArrayHandle* handle, byte[] value)
    {
        GCHandle gcHandle = GCHandle.FromIntPtr(new IntPtr(*(long*)handle));
        gcHandle.Target = value;
        return handle;
    }

    internal static unsafe void FreeByteArrayHandle(ByteArrayHandle* handle)
    {
        GCHandle gcHandle = GCHandle.FromIntPtr(new IntPtr(*(long*)handle));
        gcHandle.Free();
        *(long*)handle = 0L;
    }

    internal static unsafe ByteArrayHandle* AllocByteArrayHandle(ByteArrayHandle* handle)
    {
        *(long*)handle = GCHandle.ToIntPtr(GCHandle.Alloc(null)).ToInt64();
        return handle;
    }

    internal static unsafe EventWaitHandle GetWaitHandle(WaitHandleRef* handle)
    {
        GCHandle gcHandle = GCHandle.FromIntPtr(new IntPtr(*(long*)handle));
        return (EventWaitHandle)gcHandle.Target;
    }

    internal static unsafe WaitHandleRef* SetWaitHandle(WaitHandleRef* handle, EventWaitHandle value)
    {
        GCHandle gcHandle = GCHandle.FromIntPtr(new IntPtr(*(long*)handle));
        gcHandle.Target = value;
        return handle;
    }

    internal static unsafe void FreeWaitHandle(WaitHandleRef* handle)
    {
        GCHandle gcHandle = GCHandle.FromIntPtr(new IntPtr(*(long*)handle));
        gcHandle.Free();
        *(long*)handle = 0L;
    }

    internal static unsafe WaitHandleRef* AllocWaitHandle(WaitHandleRef* handle)
    {
        *(long*)handle = GCHandle.ToIntPtr(GCHandle.Alloc(null)).ToInt64();
        return handle;
    }

    internal static unsafe WindowsSocketEvents GetSocketEvents(SocketEventsHandle* handle)
    {
        GCHandle gcHandle = GCHandle.FromIntPtr(new IntPtr(*(long*)handle));
        return (WindowsSocketEvents)gcHandle.Target;
    }

    internal static unsafe SocketEventsHandle* SetSocketEvents(SocketEventsHandle* handle, WindowsSocketEvents value)
    {
        GCHandle gcHandle = GCHandle.FromIntPtr(new IntPtr(*(long*)handle));
        gcHandle.Target = value;
        return handle;
    }

    internal static unsafe void FreeSocketEventsHandle(SocketEventsHandle* handle)
    {
        GCHandle gcHandle = GCHandle.FromIntPtr(new IntPtr(*(long*)handle));
        gcHandle.Free();
        *(long*)handle = 0L;
    }

    internal static unsafe SocketEventsHandle* AllocSocketEventsHandle(SocketEventsHandle* handle)
    {
        *(long*)handle = GCHandle.ToIntPtr(GCHandle.Alloc(null)).ToInt64();
        return handle;
    }

    internal static unsafe void InvokeRangeAlgorithm(std.vector_string* target, std.@string* _First, std.@string* _Last)
    {
        // The tag holds no data and only picks the ConstructFromRange overload.
        ConstructFromRange(target, _First, _Last, default(std.forward_iterator_tag));
    }

    /// <summary>
    /// Ignores every argument and always returns 0x80004005, the COM E_FAIL HRESULT, so each sample
    /// delivered here is reported as failed.
    /// </summary>
    internal static unsafe int BufferCallback(SampleGrabberCB* grabber, double sampleTime, IMediaSample* sample)
    {
        return unchecked((int)0x80004005);
    }

    internal static unsafe int NoInterface(SampleGrabberCB* grabber, _GUID* refIID, void** @object)
    {
        return unchecked((int)0x80004005);
    }

    internal static unsafe void ResetContainer(std.vector_DWCameraInfo* container)
    {
        ReleaseVector(container);
    }

    internal static unsafe DWCameraInfo* AllocateCameraInfoArray(std.allocator_DWCameraInfo* allocator, ulong count)
    {
        // count above ulong.MaxValue / 48 (384307168202282325) would wrap the product. The size is
        // then forced to ulong.MaxValue so the request fails instead of returning a short block.
        // Sizes under 4096 bytes go to @new, and zero returns null. For example count 10 asks @new
        // for 480 bytes, and count 100 asks AllocateLargeBlock for 4800.
        ulong size = count * 48ul;
        if (count > 384307168202282325ul)
            size = ulong.MaxValue;
        else if (size < 4096ul)
            return size != 0ul ? (DWCameraInfo*)@new(size) : null;
        return (DWCameraInfo*)AllocateLargeBlock(size);
    }

    internal static unsafe void stringlistSplitString(std.vector_wstring* outResult, std.wstring* working, char delimiter, StringListTrimLineType trimLineType, bool checkForQuotedDelimiters)
    {
        SplitString(outResult, working, delimiter, trimLineType, checkForQuotedDelimiters);
    }

    internal static unsafe void stringlistSplitStringByString(std.vector_wstring* outResult, std.wstring* working, std.wstring* delimiter, StringListTrimLineType trimLineType)
    {
        SplitStringByString(outResult, working, delimiter, trimLineType);
    }

    internal static unsafe std.vector_wstring_iterator* stringlistIterOfString(std.vector_wstring_iterator* result, std.vector_wstring* working, std.wstring* find, bool caseSensitive)
    {
        IterOfString(result, working, find, caseSensitive);
        return result;
    }

    internal static unsafe std.vector_wstring_const_iterator* stringlistIterOfString(std.vector_wstring_const_iterator* result, std.vector_wstring* working, std.wstring* find, bool caseSensitive)
    {
        IterOfString(result, working, find, caseSensitive);
        return result;
    }

    internal static unsafe ulong stringlistIndexOfString(std.vector_wstring* working, std.wstring* find, bool caseSensitive)
    {
        return IndexOfString(working, find, caseSensitive, ulong.MaxValue);
    }

    internal static unsafe ulong stringlistIndexOfName(std.vector_wstring* working, std.wstring* name, char delimiter, bool caseSensitive)
    {
        return IndexOfName(working, name, delimiter, caseSensitive, ulong.MaxValue);
    }

    internal static unsafe void stringlistAppendLines(std.vector_wstring* ioResult, std.wstring* lines, bool appendFirstLineToLast)
    {
        AppendLines(ioResult, lines, appendFirstLineToLast);
    }

    /// <summary>
    /// Folds only 'a' to 'z' to upper case by subtracting 32. Every other value, negative sbytes
    /// included, is compared unchanged, and the comparer pointer is not read.
    /// </summary>
    internal static unsafe bool CharEqualsIgnoreCase(string_CaseInsensitiveCharCompare_Equal* comparer, sbyte testA, sbyte testB)
    {
        int upperA = testA >= 'a' && testA <= 'z' ? testA - 32 : testA;
        int upperB = testB >= 'a' && testB <= 'z' ? testB - 32 : testB;
        return upperA == upperB;
    }

    /// <summary>
    /// Applies the same rule to UTF-16 chars. 'q' and 'Q' both map to 81 and match, but 'é' (233)
    /// and 'É' (201) lie outside 'a' to 'z' and compare as different.
    /// </summary>
    internal static unsafe bool CharEqualsIgnoreCase(string_CaseInsensitiveCharCompare_Equal* comparer, char testA, char testB)
    {
        int upperA = testA >= 'a' && testA <= 'z' ? testA - 32 : testA;
        int upperB = testB >= 'a' && testB <= 'z' ? testB - 32 : testB;
        return upperA == upperB;
    }

    internal static unsafe void stringReplaceAllInPlace(std.@string* ioWorking, sbyte find, sbyte replacement, bool caseInsensitive)
    {
        ReplaceAllInPlace(ioWorking, find, replacement, caseInsensitive);
    }

    internal static unsafe void stringReplaceAllInPlace(std.wstring* ioWorking, char find, char replacement, bool caseInsensitive)
    {
        ReplaceAllInPlace(ioWorking, find, replacement, caseInsensitive);
    }

    internal static unsafe void stringReplaceAllInPlace(std.@string* ioWorking, std.@string* find, std.@string* replacement, bool caseInsensitive)
    {
        ReplaceAllInPlace(ioWorking, find, replacement, caseInsensitive);
    }

    internal static unsafe void stringReplaceAllInPlace(std.wstring* ioWorking, std.wstring* find, std.wstring* replacement, bool caseInsensitive)
    {
        ReplaceAllInPlace(ioWorking, find, replacement, caseInsensitive);
    }

    internal static unsafe bool stringStartsWith(std.@string* working, std.@string* search, bool caseInsensitive)
    {
        return StartsWith(working, search, caseInsensitive);
    }

    internal static unsafe bool stringStartsWith(std.wstring* working, std.wstring* search, bool caseInsensitive)
    {
        return StartsWith(working, search, caseInsensitive);
    }

    internal static unsafe bool stringEndsWith(std.wstring* working, std.wstring* search, bool caseInsensitive)
    {
        return EndsWith(working, search, caseInsensitive);
    }

    internal static unsafe ulong stringFindNth(std.wstring* working, char find, bool caseInsensitive, ulong start, short occurrence)
    {
        return FindNth(working, find, caseInsensitive, start, occurrence);
    }

    internal static unsafe bool stringIsNumeric(std.wstring* working, bool decimalOK, bool whitespaceOK, bool allowMultipleDecimals)
    {
        // IsNumeric takes whitespaceOK before decimalOK, the reverse of this method's parameters.
        // The first two arguments are fixed.
        return IsNumeric(working, false, true, whitespaceOK, decimalOK, allowMultipleDecimals);
    }

    internal static unsafe bool stringIsHex(std.@string* working, bool whitespaceOK)
    {
        return IsHex(working, whitespaceOK);
    }

    /// <summary>
    /// The seed comes from _time64(null), the calendar time, and clock(), the processor time used,
    /// combined by HashTimeAndClock. The random state takes that seed before it is reloaded.
    /// </summary>
    internal static unsafe void SeedRandom(MTRand* random)
    {
        uint seed = HashTimeAndClock(_time64(null), clock());
        InitializeRandom(random, seed);
        ReloadRandom(random);
    }

    /// <summary>
    /// The view is just the element pointer stored in its first 8 bytes; it keeps no link back to
    /// the container.
    /// </summary>
    internal static unsafe std.vector_PluginVariables_const_iterator* InitPluginVectorView(std.vector_PluginVariables_const_iterator* view, PluginVariables** _Parg, std._Container_base0* _Pvector)
    {
        *(long*)view = (long)_Parg;
        return view;
    }

    /// <summary>
    /// Passes the vector pointer reinterpreted as its allocator, which requires the allocator to
    /// sit at the start of vector_PluginVariables.
    /// </summary>
    internal static unsafe void CopyPluginVariables(std.vector_PluginVariables* vector, PluginVariables** _First, PluginVariables** _Last, PluginVariables** _Dest)
    {
        CopyRange(_First, _Last, _Dest, (std.allocator_PluginVariables*)vector);
    }

    internal static unsafe PluginVariables** AllocatePluginVariables(std.allocator_PluginVariables* allocator, ulong count)
    {
        ulong size = count * 8ul;
        if (count > 2305843009213693951ul)
            size = ulong.MaxValue;
        else if (size < 4096ul)
            return size != 0ul ? (PluginVariables**)@new(size) : null;
        return (PluginVariables**)AllocateLargeBlock(size);
    }

    internal static unsafe void ReleaseBeeper(Beeper* beeper)
    {
    }

    internal static unsafe SoundPlayerHandle* SetSoundPlayerHandle(SoundPlayerHandle* handle, SoundPlayer value)
    {
        GCHandle gcHandle = GCHandle.FromIntPtr(new IntPtr(*(long*)handle));
        gcHandle.Target = value;
        return handle;
    }

    internal static unsafe void FreeSoundPlayerHandle(SoundPlayerHandle* handle)
    {
        GCHandle gcHandle = GCHandle.FromIntPtr(new IntPtr(*(long*)handle));
        gcHandle.Free();
        *(long*)handle = 0L;
    }

    internal static unsafe SoundPlayerHandle* AllocSoundPlayerHandle(SoundPlayerHandle* handle)
    {
        *(long*)handle = GCHandle.ToIntPtr(GCHandle.Alloc(null)).ToInt64();
        return handle;
    }

    internal static unsafe StreamHandle* SetStreamHandle(StreamHandle* handle, UnmanagedMemoryStream value)
    {
        GCHandle gcHandle = GCHandle.FromIntPtr(new IntPtr(*(long*)handle));
        gcHandle.Target = value;
        return handle;
    }

    internal static unsafe void FreeStreamHandle(StreamHandle* handle)
    {
        GCHandle gcHandle = GCHandle.FromIntPtr(new IntPtr(*(long*)handle));
        gcHandle.Free();
        *(long*)handle = 0L;
    }

    internal static unsafe StreamHandle* AllocStreamHandle(StreamHandle* handle)
    {
        *(long*)handle = GCHandle.ToIntPtr(GCHandle.Alloc(null)).ToInt64();
        return handle;
    }

    /// <summary>
    /// Copies the first 8 bytes of the vector, its first pointer field, into the iterator. The
    /// iterator then points wherever that field points, and nothing else in the vector is read.
    /// </summary>
    internal static unsafe std.vector_BarcodeProfile_iterator* CopyHandle(std.vector_BarcodeProfile* source, std.vector_BarcodeProfile_iterator* destination)
    {
        *(long*)destination = *(long*)source;
        return destination;
    }

    internal static unsafe void ResetHandleSequence(std.vector_BarcodeProfile* sequence)
    {
        ReleaseVector(sequence);
    }

    /// <summary>
    /// Like InitPluginVectorView, stores only the element pointer in the first 8 bytes of the view.
    /// </summary>
    internal static unsafe std.vector_BarcodeProfile_const_iterator* InitBarcodeProfileView(std.vector_BarcodeProfile_const_iterator* view, BarcodeProfile* _Parg, std._Container_base0* _Pvector)
    {
        *(long*)view = (long)_Parg;
        return view;
    }

    internal static unsafe BarcodeProfile* AllocateBarcodeProfiles(std.allocator_BarcodeProfile* allocator, ulong count)
    {
        ulong size = count * 304ul;
        if (count > 60680079189834051ul)
            size = ulong.MaxValue;
        else if (size < 4096ul)
            return size != 0ul ? (BarcodeProfile*)@new(size) : null;
        return (BarcodeProfile*)AllocateLargeBlock(size);
    }

    /// <summary>
    /// Returns 0 when decoder_get_configp yields null for the symbol type, so a missing config
    /// reads the same as a zero config word.
    /// </summary>
    internal static unsafe uint zbar_decoder_get_configs(zbar_decoder_s* dcode, zbar_symbol_type_e sym)
    {
        uint* config = decoder_get_configp(dcode, sym);
        if (config == null)
            return 0u;
        return *config;
    }

    /// <summary>
    /// Turns the span e, measured against the total s, into a scaled width and appends one bit to
    /// enc: 1 when the width is above 6, 0 otherwise. The top bit of enc is shifted out. Widths
    /// above 18 return 255 in place of an encoding. Example: enc 1, e 1 and s 8 give 145 / 8 = 18,
    /// then (18 - 3) &gt;&gt; 1 = 7, so the result is binary 11. With s 10 the width is 5 and the
    /// result is binary 10.
    /// </summary>
    internal static byte ShiftEncodeBit(byte enc, uint e, uint s)
    {
        // The arithmetic is uint, and s must be nonzero or the division throws. When the quotient
        // is below 3 the subtraction wraps, and the byte cast keeps only the low 8 bits. So e 0
        // gives 254, which the clamp then raises to 255.
        byte width = (byte)(((e * 144u + 1u) / s - 3u) >> 1);
        if (width >= 69)
            width = 255;
        if (width > 18)
            return 255;
        enc = (byte)(enc << 1);
        if (width > 6)
            enc = (byte)(enc | 1);
        return enc;
    }

    /// <summary>
    /// Reads the low ten bits of sig as five 2-bit fields, lowest first, and turns them into
    /// running differences: each diff is the next field minus the previous diff. The first, third
    /// and fifth diffs are packed as base-16 digits into evenSum, the second and fourth into
    /// oddSum. minDiff keeps the smallest odd diff, or 0 if none is negative. Example: sig 1 gives
    /// diffs 1, -1, 1, -1, 1, so evenSum is 273, oddSum is -17 and minDiff is -1. The final
    /// expression is 0 | 256, and the mask leaves 0.
    /// </summary>
    internal static int DecodeSignatureBits(int sig)
    {
        int diff = 0;
        int minDiff = 0;
        int oddSum = 0;
        int evenSum = 0;
        // Starting remaining at 2 gives two full passes plus a third pass that stops after its
        // even step: three even diffs and two odd diffs.
        int remaining = 2;
        do
        {
            diff = (sig & 3) - diff;
            sig >>= 2;
            evenSum = evenSum * 16 + diff;
            if (remaining == 0)
                break;
            diff = (sig & 3) - diff;
            sig >>= 2;
            oddSum <<= 4;
            if (diff < minDiff)
                minDiff = diff;
            oddSum += diff;
            remaining--;
        } while (remaining >= 0);
        // 273 is 0x111, so the product copies minDiff into each of the three nibbles. Adding it to
        // the even digits and subtracting it from the odd digits shifts both sets by the same
        // amount. The 2184 (0x888) mask then keeps only the top bit of each nibble, which is set
        // when a shifted digit reached 8 or went below zero.
        minDiff *= 273;
        return ((evenSum + minDiff) | (oddSum - minDiff)) & 2184;
    }

    /// <summary>
    /// Folds the low four nibbles of sig1 and sig0 into one sum, pairing nibbles at the same
    /// position and starting with the lowest. Each step multiplies the running sum by 3, adds the
    /// sig1 nibble, multiplies by 3 again, adds the sig0 nibble and adds 4. Reducing by mod after
    /// the second and fourth steps keeps the value small, and mod 0 would throw. Example: both
    /// signatures 0 with mod 100 give 4, then 40, then 364, then 3280, and the result is 80.
    /// </summary>
    internal static uint ComputeChecksumMod(uint sig0, uint sig1, uint side, uint mod)
    {
        uint sum = (sig1 & 15u) * 3u + (sig0 & 15u) + 4u;
        sig1 >>= 4;
        sig0 >>= 4;
        sum = (sum * 3u + (sig1 & 15u)) * 3u + (sig0 & 15u) + 4u;
        sig1 >>= 4;
        sig0 >>= 4;
        sum %= mod;
        sum = (sum * 3u + (sig1 & 15u)) * 3u + (sig0 & 15u) + 4u;
        sig1 >>= 4;
        sig0 >>= 4;
        sum = (sum * 3u + (sig1 & 15u)) * 3u + (sig0 & 15u) + 4u;
        sum %= mod;
        // A nonzero side scales the sum by 6561, which is 3 to the eighth power, reduced by mod
        // first; with mod 100 that factor is 61.
        if (side != 0u)
            sum = 6561u % mod * sum % mod;
        return sum;
    }

    /// <summary>
    /// Walks the four 4-bit widths in sig from the top nibble down and builds an index from
    /// closed-form sums against the total n. The first width adds a cubic term divided by 12, the
    /// second a halved quadratic term and the third a linear term; the fourth is only checked. Any
    /// width above wmax returns -1. Example: sig 0x1121 with n 5 and wmax 4 skips the two leading
    /// widths of 1, adds 2 - 1 for the third width and returns 1.
    /// </summary>
    internal static int DecodeCombinationIndex(uint sig, uint n, uint wmax, uint nonarrow)
    {
        uint index = 0u;
        // n is lowered by one here, and by each of the first two widths once they are counted, so
        // every later term works with what is left of the total.
        n -= 1u;

        uint width = (sig >> 12) & 15u;
        if (width > 1u)
        {
            if (width > wmax)
                return -1;
            uint rest = n - width;
            uint doubleN = n * 2u;
            uint fullTerm = (doubleN - 1u) * (n - 1u) * n;
            uint restTerm = (rest * 2u + 1u) * (rest + 1u) * rest;
            uint span = doubleN - width;
            index = fullTerm - (width - 1u) * span * 3u - restTerm;
            // While nonarrow is 0, a width above 2 brings in an extra term. Once any earlier width
            // was 1 or less, nonarrow is set to 1 and these extra terms are skipped for the rest
            // of the walk.
            if (nonarrow == 0u && width > 2u && n > 4u)
                index += (span * 7u - 31u) * (width - 2u) * 3u - (doubleN - 3u) * (n - 2u) * (n - 1u) + restTerm;
            if (n - 2u > wmax)
            {
                uint maxTerm = (wmax + 1u) * wmax * 2u;
                uint doubleMax = wmax * 2u;
                uint doubleMaxPlusOne = doubleMax + 1u;
                uint correction;
                if (rest > wmax)
                    correction = (maxTerm - span * doubleMaxPlusOne) * (width - 1u) * 3u - restTerm + fullTerm;
                else
                    correction = (maxTerm - (n + wmax + 1u) * doubleMaxPlusOne) * (n - wmax - 2u) * 3u - (doubleMax + 3u) * (wmax + 2u) * (wmax + 1u) + fullTerm;
                index -= correction * 3u;
            }
            // The first width's terms are built at 12 times their size, so this division brings
            // them back to scale before the smaller terms are added.
            index /= 12u;
        }
        else
        {
            nonarrow = 1u;
        }
        n -= width;

        width = (sig >> 8) & 15u;
        if (width > 1u)
        {
            if (width > wmax)
                return -1;
            uint span = n * 2u - width;
            index += ((width - 1u) * span) >> 1;
            if (nonarrow == 0u && width > 2u && n > 3u)
                index -= ((span - 5u) * (width - 2u)) >> 1;
            if (n - 1u > wmax)
            {
                if (n - width > wmax)
                {
                    index -= ((n - wmax) * 2u - width) * (width - 1u);
                }
                else
                {
                    uint excess = n - wmax;
                    index -= (excess - 1u) * excess;
                }
            }
        }
        else
        {
            nonarrow = 1u;
        }
        n -= width;

        width = (sig >> 4) & 15u;
        if (width > 1u)
        {
            if (width > wmax)
                return -1;
            index += width - 1u;
            if (nonarrow == 0u && width > 2u && n > 2u)
                index += 2u - n;
            if (n > wmax)
                index += wmax - n;
        }
        else
        {
            nonarrow = 1u;
        }

        // The last width adds nothing to the index. A value other than 1 is accepted only when it
        // is within wmax and some earlier width of 1 or less has set nonarrow.
        width = sig & 15u;
        if (width != 1u)
        {
            if (width > wmax)
                return -1;
            if (nonarrow == 0u)
                return -1;
        }
        return (int)index;
    }

    /// <summary>
    /// Works like ShiftEncodeBit with a scale of 90: the appended bit is 1 for widths above 2, and
    /// widths above 7 return 255. Example: e 1 and s 10 give 91 / 10 = 9 and width 3, so a 1 is
    /// appended. With s 20 the width is 0 and a 0 is appended.
    /// </summary>
    internal static byte ShiftEncodeBitCompact(byte enc, uint e, uint s)
    {
        byte width = (byte)(((e * 90u + 1u) / s - 3u) >> 1);
        if (width >= 42)
            width = 255;
        if (width > 7)
            return 255;
        enc = (byte)(enc << 1);
        if (width > 2)
            enc = (byte)(enc | 1);
        return enc;
    }

    /// <summary>
    /// With the top bit clear the answer is 24; otherwise the low seven bits pick 16 or 32. Below
    /// 61 it is 16, except 23 and 48 to 60. From 61 to 79 it is 16 except 77. From 80 it is 32 up
    /// to 102 and 16 from 103. Example: 0x05 gives 24, 0x85 gives 16, and 0x97 (low bits 23) gives
    /// 32.
    /// </summary>
    internal static byte GetCodeWordWidth(byte c)
    {
        if ((c & 128) == 0)
            return 24;
        c = (byte)(c & 127);
        if (c < 61)
            return (byte)(c < 48 && c != 23 ? 16 : 32);
        if (c < 80)
            return (byte)(c != 77 ? 16 : 32);
        return (byte)(c >= 103 ? 16 : 32);
    }

    internal static unsafe void zbar_image_ref(zbar_image_s* img, int refs)
    {
        _zbar_image_refcnt(img, refs);
    }

    /// <summary>
    /// Stores fmt straight into the first 32 bits of the image, so the format field must stay the
    /// first member of zbar_image_s; nothing else is updated.
    /// </summary>
    internal static unsafe void zbar_image_set_format(zbar_image_s* img, uint fmt)
    {
        *(uint*)img = fmt;
    }

    /// <summary>
    /// Each of the five low bits of _x selects one constant. -(bit) is 0 or all ones, so the AND
    /// keeps either the constant or 0, and the kept constants are XORed together. Bits above the
    /// fifth are ignored. Example: _x 1 gives 1335, and _x 3 gives 2670 XOR 1335 = 3929.
    /// </summary>
    internal static uint bch15_5_encode(uint _x)
    {
        return (uint)((-(int)((_x >> 4) & 1u) & 17051)
            ^ (-(int)((_x >> 3) & 1u) & 9174)
            ^ (-(int)((_x >> 2) & 1u) & 4587)
            ^ (-(int)((_x >> 1) & 1u) & 2670)
            ^ (-(int)(_x & 1u) & 1335));
    }

    /// <summary>
    /// Version 1 returns a fixed 26. Other versions build a bit count from the version and
    /// alignCount, add 36 for versions below 7, and drop leftover bits with the shift by 3.
    /// Example: version 2 gives 10 * 32 - 8 * 2 * 5 + 36 + 83 = 359, returned as 44. Version 7
    /// gives 15 * 112 - 13 * 3 * 5 + 83 = 1568, returned as 196.
    /// </summary>
    internal static int ComputeVersionCapacity(uint _version)
    {
        if (_version == 1u)
            return 26;
        int alignCount = (int)(_version / 7u + 2u);
        int smallVersion = _version < 7u ? 1 : 0;
        int bits = ((int)_version + 8) * ((int)_version << 4) - (alignCount * 5 - 2) * alignCount * 5 + smallVersion * 36 + 83;
        return (int)((uint)bits >> 3);
    }

    internal static unsafe void ClearFinderCenters(qr_finder_center* centers, int ncenters)
    {
    }

    /// <summary>
    /// Computes the floor of the square root one bit at a time, from bit 15 down. test equals (root
    /// + bit) squared minus root squared, so whenever it fits in what is left of _val, the bit
    /// joins root and test is subtracted. Example: 10 keeps bit 2 (test 4, leaving 6) and bit 1
    /// (test 5, leaving 1), returning 3.
    /// </summary>
    internal static uint qr_isqrt(uint _val)
    {
        uint root = 0u;
        uint bit = 32768u;
        int shift = 16;
        do
        {
            shift--;
            uint test = (root * 2u + bit) << shift;
            if (test <= _val)
            {
                root += bit;
                _val -= test;
            }
            bit >>= 1;
        } while (shift > 0);
        return root;
    }

    /// <summary>
    /// Approximates the length of the vector (_x, _y) using only integer shifts, adds and two fixed
    /// multiplications. Math.Abs throws OverflowException for int.MinValue. The larger magnitude is
    /// moved into _y, and both values are shifted up until its top set bit reaches bit 30. Each is
    /// then multiplied by a fixed factor, keeping the high 32 bits.
    /// </summary>
    internal static uint qr_ihypot(int _x, int _y)
    {
        _x = Math.Abs(_x);
        _y = Math.Abs(_y);
        // swapMask is _x ^ _y when _x is larger and 0 otherwise, so the XORs swap the two values
        // without a branch and leave the smaller value in x.
        int swapMask = (_x ^ _y) & -(_x > _y ? 1 : 0);
        uint x = (uint)(swapMask ^ _x);
        _y ^= swapMask;
        int shift = 31 - qr_ilog((uint)_y);
        if (shift < 0)
            shift = 0;
        x = (uint)(((ulong)(x << shift) * 2608131498ul) >> 32);
        _y = (int)(((long)(_y << shift) * 2608131497L) >> 32);

        // Each rotation step reads the sign of _y. sign is 0 or -1, and (v + sign) ^ sign negates
        // v when sign is -1. The step adds _y to x and takes x from _y in the matching direction,
        // driving _y toward 0 while x grows.
        int previousX = (int)x;
        int sign = -(_y < 0 ? 1 : 0);
        x += (uint)((_y + sign) ^ sign);
        _y -= (previousX + sign) ^ sign;

        int halfX = (int)((x + 1u) >> 1);
        int halfY = (_y + 1) >> 1;
        sign = -(_y < 0 ? 1 : 0);
        x += (uint)((halfY + sign) ^ sign);
        _y -= (halfX + sign) ^ sign;

        // In the later steps _y is doubled after each pass while its own shift grows by 2, and x's
        // contribution always uses a rounded shift of 2.
        for (int step = 2; step < 32; step += 2)
        {
            int scaledX = (int)((x + 1u) >> 2);
            int scaledY = ((1 << step >> 1) + _y) >> step;
            sign = -(_y < 0 ? 1 : 0);
            x += (uint)((scaledY + sign) ^ sign);
            _y = (_y - ((scaledX + sign) ^ sign)) * 2;
        }
        // Adds half of 2 to the power shift for rounding, then shifts back down, undoing the
        // earlier normalization.
        return (((1u << shift) >> 1) + x) >> shift;
    }

    /// <summary>
    /// Returns the number of bits needed to hold _v. It searches by halves of 16, 8, 4 and 2 bits,
    /// then adds the last bit and 1 for any nonzero remainder. Example: 8 gives 2 from the 0xC
    /// test, then 1 from the final bit, then 1 more, so 4; 1 gives 1 and 0 gives 0.
    /// </summary>
    internal static int qr_ilog(uint _v)
    {
        int shift = (_v & 0xFFFF0000u) != 0u ? 16 : 0;
        _v >>= shift;
        int result = shift;
        shift = (_v & 0xFF00u) != 0u ? 8 : 0;
        _v >>= shift;
        result |= shift;
        shift = (_v & 0xF0u) != 0u ? 4 : 0;
        _v >>= shift;
        result |= shift;
        shift = (_v & 0xCu) != 0u ? 2 : 0;
        _v >>= shift;
        result |= shift;
        result |= (int)((_v >> 1) & 1u);
        return result + (_v != 0u ? 1 : 0);
    }

    internal static void _zbar_refcnt_init()
    {
    }

    internal static unsafe void zbar_scanner_destroy(zbar_scanner_s* scn)
    {
        free(scn);
    }

    /// <summary>
    /// Allocates a zeroed 24-byte block and passes its first int to _zbar_refcnt with a delta of 1.
    /// </summary>
    internal static unsafe zbar_symbol_set_s* _zbar_symbol_set_create()
    {
        zbar_symbol_set_s* syms = (zbar_symbol_set_s*)calloc(1ul, 24ul);
        _zbar_refcnt((int*)syms, 1);
        return syms;
    }

    /// <summary>
    /// Frees the set only when the returned count is 0 and delta is 0 or negative, so adding a
    /// reference never frees it.
    /// </summary>
    internal static unsafe void zbar_symbol_set_ref(zbar_symbol_set_s* syms, int delta)
    {
        if (_zbar_refcnt((int*)syms, delta) == 0 && delta <= 0)
            _zbar_symbol_set_free(syms);
    }

    /// <summary>
    /// Returns 1 for the four listed byte values, the digits and the upper-case letters A to Z, and
    /// 0 for anything else, lower-case letters included.
    /// </summary>
    internal static int isedi(byte input)
    {
        int result = 0;
        if (input == 13 || input == 42 || input == 62 || input == 32)
        {
            result = 1;
        }
        else
        {
            if (input >= '0' && input <= '9')
                result = 1;
            if (input >= 'A' && input <= 'Z')
                result = 1;
        }
        return result;
    }

    /// <summary>
    /// Maps a byte to one of four codes by range. 0 to 31 and 128 to 159 give 90, digits give 97,
    /// and the rest of 32 to 95 gives 96. 96 to 127 gives 92, 160 to 223 gives 96, and 224 to 255
    /// gives 92. Example: 'A' (65) gives 96 and 'a' (97) gives 92.
    /// </summary>
    internal static int parunmodd(byte llyth)
    {
        int mode;
        if (llyth <= 31)
            mode = 90;
        else if (llyth >= '0' && llyth <= '9')
            mode = 97;
        else if (llyth <= 95)
            mode = 96;
        else if (llyth <= 127)
            mode = 92;
        else if (llyth <= 159)
            mode = 90;
        else if (llyth <= 223)
            mode = 96;
        else
            mode = 92;
        return mode;
    }

    /// <summary>
    /// Digits give 0 to 9, and any other value has 55 subtracted, so 'A' gives 10, 'F' gives 15 and
    /// 'a' gives 42.
    /// </summary>
    internal static int CharToInt(sbyte source)
    {
        if (source >= '0' && source <= '9')
            return source - 48;
        return source - 55;
    }

    /// <summary>
    /// The uint cast sends negative values to the letter branch along with values above 9. 0 gives
    /// '0', 9 gives '9', 10 gives 'A' and 15 gives 'F'.
    /// </summary>
    internal static sbyte IntToChar(int source)
    {
        if ((uint)source <= 9u)
            return (sbyte)(source + 48);
        return (sbyte)(source + 55);
    }

    /// <summary>
    /// Every symbology below 55, negative values included, counts as stackable; from 55 up, only
    /// the nine listed values do.
    /// </summary>
    internal static int is_stackable(int symbology)
    {
        if (symbology < 55)
            return 1;
        switch (symbology)
        {
            case 60:
            case 69:
            case 72:
            case 75:
            case 77:
            case 86:
            case 87:
            case 89:
            case 129:
                return 1;
            default:
                return 0;
        }
    }
}
