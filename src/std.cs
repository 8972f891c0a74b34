namespace std
{
    internal struct forward_iterator_tag { }

    internal struct _Container_base0 { }

    // Narrow string: sbyte characters.
    internal unsafe struct @string
    {
        internal sbyte* _Ptr;
        internal ulong _Mysize;
    }

    // Wide string: char characters.
    internal unsafe struct wstring
    {
        internal char* _Ptr;
        internal ulong _Mysize;
    }

    // Vectors: the first element pointer comes first, as CopyHandle's 8-byte copy assumes.
    internal unsafe struct vector_string
    {
        internal @string* _Myfirst;
        internal @string* _Mylast;
        internal @string* _Myend;
    }

    internal unsafe struct vector_wstring
    {
        internal wstring* _Myfirst;
        internal wstring* _Mylast;
        internal wstring* _Myend;
    }

    internal unsafe struct vector_DWCameraInfo
    {
        internal DWCameraInfo* _Myfirst;
        internal DWCameraInfo* _Mylast;
        internal DWCameraInfo* _Myend;
    }

    internal unsafe struct vector_BarcodeProfile
    {
        internal BarcodeProfile* _Myfirst;
        internal BarcodeProfile* _Mylast;
        internal BarcodeProfile* _Myend;
    }

    // Iterators: one element pointer each.
    internal unsafe struct vector_wstring_iterator
    {
        internal wstring* _Ptr;
    }

    internal unsafe struct vector_wstring_const_iterator
    {
        internal wstring* _Ptr;
    }

    internal unsafe struct vector_PluginVariables_const_iterator
    {
        internal PluginVariables** _Ptr;
    }

    internal unsafe struct vector_BarcodeProfile_const_iterator
    {
        internal BarcodeProfile* _Ptr;
    }

    internal unsafe struct vector_BarcodeProfile_iterator
    {
        internal BarcodeProfile* _Ptr;
    }

    // Only handed on: its allocator lies at its start, so CopyPluginVariables passes it as one.
    internal struct vector_PluginVariables { }

    // Allocators hold no state.
    internal struct allocator_DWCameraInfo { }

    internal struct allocator_PluginVariables { }

    internal struct allocator_BarcodeProfile { }
}
