/*
 * Maps a symbol type to the address of its config field in a decoder, and keeps image reference
 * counts with atomic adds, freeing an image when a release brings its count to zero.
 */
using System.Threading;

internal partial class Module1
{
    internal static unsafe uint* decoder_get_configp(zbar_decoder_s* dcode, zbar_symbol_type_e sym)
    {
        switch (sym)
        {
            case zbar_symbol_type_e.ZBAR_I25:
                return &dcode->i25_config;
            case zbar_symbol_type_e.ZBAR_DATABAR:
                return &dcode->databar_config;
            case zbar_symbol_type_e.ZBAR_DATABAR_EXP:
                return &dcode->databar_exp_config;
            case zbar_symbol_type_e.ZBAR_CODE39:
                return &dcode->code39_config;
            case zbar_symbol_type_e.ZBAR_CODE93:
                return &dcode->code93_config;
            default:
                // Symbol types without a config field, such as ZBAR_NONE, give null.
                return null;
        }
    }

    internal static unsafe int _zbar_refcnt(int* count, int delta)
    {
        // Returns the count after the add, which callers test for zero.
        return Interlocked.Add(ref *count, delta);
    }

    internal static unsafe void _zbar_image_refcnt(zbar_image_s* img, int delta)
    {
        // As with symbol sets, only a release that brings the count to zero frees the image.
        if (_zbar_refcnt(&img->refcnt, delta) == 0 && delta <= 0)
            free(img);
    }

    internal static unsafe void _zbar_symbol_set_free(zbar_symbol_set_s* syms)
    {
        free(syms);
    }
}
