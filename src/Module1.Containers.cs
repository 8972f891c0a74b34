using System;

internal partial class Module1
{
    /// <summary>
    /// The large-block path of the Allocate* methods: asks @new for 39 bytes more than size, so
    /// that a 32-byte aligned block fits with the address of the whole block in the 8 bytes before
    /// it. A size that would wrap, such as the ulong.MaxValue of the overflow guard, throws.
    /// </summary>
    internal static unsafe void* AllocateLargeBlock(ulong size)
    {
        ulong blockSize = size + 39ul;
        if (blockSize <= size)
            throw new OutOfMemoryException("The block size wraps.");
        ulong container = (ulong)@new(blockSize);
        ulong aligned = (container + 39ul) & ~31ul;
        ((ulong*)aligned)[-1] = container;
        return (void*)aligned;
    }

    /// <summary>
    /// Gives back a block from Allocate* whose capacity ends at end: under 4096 bytes @new gave it,
    /// else AllocateLargeBlock, which keeps the whole block's address just before it.
    /// </summary>
    internal static unsafe void ReleaseAllocatedBlock(void* first, void* end)
    {
        if (first == null)
            return;
        if ((ulong)((byte*)end - (byte*)first) >= 4096ul)
            first = (void*)((ulong*)first)[-1];
        free(first);
    }

    internal static unsafe void ConstructFromRange(std.vector_string* target, std.@string* _First, std.@string* _Last, std.forward_iterator_tag tag)
    {
        ulong count = (ulong)(_Last - _First);
        if (count == 0ul)
            return;
        std.@string* copy = (std.@string*)calloc(count, (ulong)sizeof(std.@string));
        target->_Myfirst = copy;
        for (std.@string* source = _First; source != _Last; source++, copy++)
            WriteString(copy, ReadString(source));
        target->_Mylast = copy;
        target->_Myend = copy;
    }

    internal static unsafe void ReleaseVector(std.vector_DWCameraInfo* vector)
    {
        ReleaseAllocatedBlock(vector->_Myfirst, vector->_Myend);
        vector->_Myfirst = null;
        vector->_Mylast = null;
        vector->_Myend = null;
    }

    internal static unsafe void ReleaseVector(std.vector_BarcodeProfile* vector)
    {
        ReleaseAllocatedBlock(vector->_Myfirst, vector->_Myend);
        vector->_Myfirst = null;
        vector->_Mylast = null;
        vector->_Myend = null;
    }

    internal static unsafe PluginVariables** CopyRange(PluginVariables** _First, PluginVariables** _Last, PluginVariables** _Dest, std.allocator_PluginVariables* allocator)
    {
        for (; _First != _Last; _First++, _Dest++)
            *_Dest = *_First;
        return _Dest;
    }
}
