namespace std
{
    internal struct forward_iterator_tag { }

    internal struct _Container_base0 { }

    // Narrow string: sbyte characters.
    internal unsafe struct cm
    {
        internal sbyte* _Ptr;
        internal ulong _Mysize;
    }

    // Wide string: char characters.
    internal unsafe struct co
    {
        internal char* _Ptr;
        internal ulong _Mysize;
    }

    // Vectors: the first element pointer comes first, as CopyHandle's 8-byte copy assumes.
    internal unsafe struct ft
    {
        internal cm* _Myfirst;
        internal cm* _Mylast;
        internal cm* _Myend;
    }

    internal unsafe struct rj
    {
        internal co* _Myfirst;
        internal co* _Mylast;
        internal co* _Myend;
    }

    internal unsafe struct vf
    {
        internal DWCameraInfo* _Myfirst;
        internal DWCameraInfo* _Mylast;
        internal DWCameraInfo* _Myend;
    }

    internal unsafe struct vm
    {
        internal BarcodeProfile* _Myfirst;
        internal BarcodeProfile* _Mylast;
        internal BarcodeProfile* _Myend;
    }

    // Iterators: one element pointer each.
    internal unsafe struct rw
    {
        internal co* _Ptr;
    }

    internal unsafe struct qr
    {
        internal co* _Ptr;
    }

    internal unsafe struct aay
    {
        internal PluginVariables** _Ptr;
    }

    internal unsafe struct vn
    {
        internal BarcodeProfile* _Ptr;
    }

    internal unsafe struct vo
    {
        internal BarcodeProfile* _Ptr;
    }

    // Allocators hold no state.
    internal struct aap { }

    internal struct wk { }

    internal struct wl { }

    internal struct abd { }
}
