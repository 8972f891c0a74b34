/*
 * Declares the native layouts the module reads and writes: fixed-size blocks for handle slots and
 * native structs, the trim flags, the random generator state, and the zbar decoder, image and
 * symbol set fields it touches.
 */
using System.Runtime.InteropServices;

// Each slot holds one GCHandle as an IntPtr in its 8 bytes; Module1 reads it as *(long*)handle.
[StructLayout(LayoutKind.Sequential, Size = 8)]
internal struct UdpClientHandle { }

[StructLayout(LayoutKind.Sequential, Size = 8)]
internal struct TcpClientHandle { }

[StructLayout(LayoutKind.Sequential, Size = 8)]
internal struct ByteArrayHandle { }

[StructLayout(LayoutKind.Sequential, Size = 8)]
internal struct WaitHandleRef { }

[StructLayout(LayoutKind.Sequential, Size = 8)]
internal struct SocketEventsHandle { }

[StructLayout(LayoutKind.Sequential, Size = 8)]
internal struct SoundPlayerHandle { }

[StructLayout(LayoutKind.Sequential, Size = 8)]
internal struct StreamHandle { }

internal class WindowsSocketEvents { }

// Native structs that this part of the module only passes on or sizes.
[StructLayout(LayoutKind.Sequential, Size = 48)]
internal struct DWCameraInfo { }

[StructLayout(LayoutKind.Sequential, Size = 304)]
internal struct BarcodeProfile { }

internal struct PluginVariables { }

internal struct Beeper { }

internal struct SampleGrabberCB { }

internal struct IMediaSample { }

[StructLayout(LayoutKind.Sequential, Size = 16)]
internal struct _GUID { }

internal struct qr_finder_center { }

internal struct zbar_scanner_s { }

internal struct string_CaseInsensitiveCharCompare_Equal { }

/// <summary>
/// The values combine as flags, and Both is Start | End; ReplaceStringList tests each bit
/// separately.
/// </summary>
internal enum StringListTrimLineType
{
    None = 0,
    Start = 1,
    End = 2,
    Both = 3
}

/// <summary>
/// state holds the 624 words of MT19937; ReloadRandom twists them, points pNext at the first word
/// and sets left to 624.
/// </summary>
internal unsafe struct MTRand
{
    internal fixed uint state[624];
    internal uint* pNext;
    internal int left;
}

internal enum zbar_symbol_type_e
{
    ZBAR_NONE = 0,
    ZBAR_I25 = 25,
    ZBAR_DATABAR = 34,
    ZBAR_DATABAR_EXP = 35,
    ZBAR_CODE39 = 39,
    ZBAR_CODE93 = 93
}

/// <summary>
/// decoder_get_configp hands out the address of one of these fields, chosen by symbol type.
/// </summary>
internal struct zbar_decoder_s
{
    internal uint i25_config;
    internal uint databar_config;
    internal uint databar_exp_config;
    internal uint code39_config;
    internal uint code93_config;
}

internal struct zbar_image_s
{
    internal uint format;
    /// <summary>
    /// Changed by _zbar_refcnt's Interlocked.Add; _zbar_image_refcnt frees the image when a release
    /// takes this count to zero.
    /// </summary>
    internal int refcnt;
}

[StructLayout(LayoutKind.Sequential, Size = 24)]
internal struct zbar_symbol_set_s
{
    internal int refcnt;
}
