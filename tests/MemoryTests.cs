/*
 * Exercises the native-memory helpers: handle slots that hold managed objects, allocation along
 * the small and large paths and its release, pointer and string range copies, random seeding, and
 * the zbar reference counts.
 */
using System;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using Xunit;

public unsafe class MemoryTests
{
    [Fact]
    public void HandleSlotHoldsItsObjectUntilFreed()
    {
        // The 8-byte native block matches the size of each handle struct and holds one GCHandle.
        UdpClientHandle* slot = (UdpClientHandle*)NativeMemory.Alloc(8);
        Module1.AllocUdpClientHandle(slot);
        using UdpClient client = new UdpClient();
        Module1.SetUdpClient(slot, client);
        Assert.Same(client, Module1.GetUdpClient(slot));
        // The slot stores the object itself, so reading it as a TcpClient fails the cast instead
        // of returning null.
        Assert.Throws<InvalidCastException>(() => Module1.GetTcpClient((TcpClientHandle*)slot));
        Module1.FreeUdpClientHandle(slot);
        // Freeing zeroes the slot, so a later read throws InvalidOperationException rather than
        // returning the old object.
        Assert.Equal(0L, *(long*)slot);
        Assert.Throws<InvalidOperationException>(() => Module1.GetUdpClient(slot));
    }

    [Fact]
    public void AllocationPicksItsPathBySize()
    {
        // A count of zero allocates nothing and returns null.
        Assert.True(Module1.AllocateCameraInfoArray(null, 0ul) == null);
        std.vector_DWCameraInfo cameras = default;
        // 10 cameras of 48 bytes are 480 bytes, under 4096, so the block comes straight from @new
        // and is released the same way.
        cameras._Myfirst = Module1.AllocateCameraInfoArray(null, 10ul);
        cameras._Mylast = cameras._Myfirst + 1;
        cameras._Myend = cameras._Myfirst + 10;
        Module1.ResetContainer(&cameras);
        Assert.True(cameras._Myfirst == null && cameras._Mylast == null && cameras._Myend == null);

        std.vector_BarcodeProfile profiles = default;
        // 100 profiles of 304 bytes are 30400 bytes, at least 4096, so AllocateLargeBlock supplies
        // the block and it is 32-byte aligned, as checked next.
        profiles._Myfirst = Module1.AllocateBarcodeProfiles(null, 100ul);
        profiles._Mylast = profiles._Myfirst;
        profiles._Myend = profiles._Myfirst + 100;
        Assert.Equal(0ul, (ulong)profiles._Myfirst % 32ul);
        std.vector_BarcodeProfile_iterator copy;
        // CopyHandle copies the first 8 bytes, so the iterator receives _Myfirst.
        Module1.CopyHandle(&profiles, &copy);
        std.vector_BarcodeProfile_const_iterator view;
        Module1.InitBarcodeProfileView(&view, profiles._Myfirst + 2, null);
        Assert.True(copy._Ptr == profiles._Myfirst && view._Ptr == profiles._Myfirst + 2);
        Module1.ResetHandleSequence(&profiles);
        Assert.True(profiles._Myfirst == null && profiles._Myend == null);

        // (ulong.MaxValue / 8 + 1) elements of 8 bytes make 2^64 bytes, which no ulong holds, so
        // the request must throw rather than allocate a wrapped size.
        Assert.Throws<OutOfMemoryException>(() => Module1.AllocatePluginVariables(null, ulong.MaxValue / 8ul + 1ul));
    }

    [Fact]
    public void PluginPointersAreCopied()
    {
        PluginVariables** source = Module1.AllocatePluginVariables(null, 3ul);
        PluginVariables** target = Module1.AllocatePluginVariables(null, 3ul);
        for (int i = 0; i < 3; i++)
            source[i] = (PluginVariables*)(i + 1);
        Module1.CopyPluginVariables(null, source, source + 3, target);
        Assert.True(target[0] == source[0] && target[2] == source[2]);
        // CopyRange returns the destination just past the last element copied.
        Assert.True(Module1.CopyRange(source, source + 3, target, null) == target + 3);
        std.vector_PluginVariables_const_iterator view;
        Module1.InitPluginVectorView(&view, target + 1, null);
        Assert.True(view._Ptr == target + 1);
    }

    [Fact]
    public void RangeCopyKeepsItsOwnCharacters()
    {
        std.@string* source = stackalloc std.@string[2];
        // Zeroed headers give WriteString a null pointer to free on first use.
        source[0] = default;
        source[1] = default;
        Module1.WriteString(source, "ab");
        Module1.WriteString(source + 1, "");
        std.vector_string target = default;
        Module1.InvokeRangeAlgorithm(&target, source, source + 2);
        // Overwriting the source after the copy leaves target's "ab" as it was, so each copied
        // element owns its own characters.
        Module1.WriteString(source, "zz");
        Assert.Equal(2L, target._Mylast - target._Myfirst);
        Assert.Equal("ab", Module1.ReadString(target._Myfirst));
        std.vector_string empty = default;
        Module1.InvokeRangeAlgorithm(&empty, source, source);
        // An empty range takes no storage and leaves the vector as it was.
        Assert.True(empty._Myfirst == null);
    }

    [Fact]
    public void SeedRandomFillsTheTwistedState()
    {
        MTRand* random = (MTRand*)NativeMemory.AllocZeroed((nuint)sizeof(MTRand));
        // After seeding, the state has just been twisted, so pNext is at the first word and 624
        // words are left.
        Module1.SeedRandom(random);
        Assert.True(random->pNext == random->state && random->left == 624);
        // 1 in the lowest byte of the time, folded through seven more bytes: 257^7 mod 2^32.
        Assert.Equal(588580609u, Module1.HashTimeAndClock(1L, 0));

        // 5489 is MT19937's standard default seed; tempering the first twisted word with the
        // standard shifts and masks must give 3499211612, the generator's well-known first output
        // for that seed.
        Module1.InitializeRandom(random, 5489u);
        Module1.ReloadRandom(random);
        uint y = random->state[0];
        y ^= y >> 11;
        y ^= (y << 7) & 0x9D2C5680u;
        y ^= (y << 15) & 0xEFC60000u;
        y ^= y >> 18;
        Assert.Equal(3499211612u, y);
    }

    [Fact]
    public void SampleGrabberCallbacksFail()
    {
        // Both callbacks return the same fixed failure code.
        Assert.Equal(unchecked((int)0x80004005), Module1.BufferCallback(null, 0.0, null));
        Assert.Equal(unchecked((int)0x80004005), Module1.NoInterface(null, null, null));
    }

    [Fact]
    public void ZbarCountsReferencesAndReleasesAtZero()
    {
        zbar_decoder_s decoder = default;
        decoder.code39_config = 5u;
        Assert.Equal(5u, Module1.zbar_decoder_get_configs(&decoder, zbar_symbol_type_e.ZBAR_CODE39));
        // A symbol type with no config field reads as 0.
        Assert.Equal(0u, Module1.zbar_decoder_get_configs(&decoder, zbar_symbol_type_e.ZBAR_NONE));

        zbar_image_s* image = (zbar_image_s*)Module1.calloc(1ul, (ulong)sizeof(zbar_image_s));
        Module1.zbar_image_set_format(image, 0x30303859u);
        // calloc starts the count at 0, so +2 and then -1 leave 1, and the last -1 takes it to 0,
        // which frees the image.
        Module1.zbar_image_ref(image, 2);
        Module1.zbar_image_ref(image, -1);
        Assert.True(image->format == 0x30303859u && image->refcnt == 1);
        Module1.zbar_image_ref(image, -1);

        zbar_symbol_set_s* symbols = Module1._zbar_symbol_set_create();
        Module1.zbar_symbol_set_ref(symbols, 1);
        Module1.zbar_symbol_set_ref(symbols, -1);
        // The count reads 1 after +1 and -1, and the final -1 releases the set.
        Assert.Equal(1, symbols->refcnt);
        Module1.zbar_symbol_set_ref(symbols, -1);

        // The scanner is destroyed from a zeroed 64-byte block.
        Module1.zbar_scanner_destroy((zbar_scanner_s*)Module1.calloc(1ul, 64ul));
    }
}
