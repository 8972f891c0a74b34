/*
 * Pins the module's integer helpers for barcode and QR decoding to fixed expected values, with one
 * test per group of related functions. Each assertion checks a single input against a constant, so
 * a change in any helper's arithmetic shows up as a mismatch here.
 */
using System;
using System.Linq;
using Xunit;

public class ArithmeticTests
{
    [Fact]
    public void ElementWidthsBecomeBits()
    {
        // These two inputs give in-range bit values, while the two below both give 255, one for a
        // result that is too large and one for a wrapped subtraction.
        Assert.Equal(0, Module1.ShiftEncodeBit(0, 10u, 100u));
        Assert.Equal(3, Module1.ShiftEncodeBit(1, 20u, 100u));
        // (4321 / 100 - 3) >> 1 = 20, above 18.
        Assert.Equal(255, Module1.ShiftEncodeBit(1, 30u, 100u));
        // 145 / 100 = 1: the subtraction wraps.
        Assert.Equal(255, Module1.ShiftEncodeBit(1, 1u, 100u));
        // The compact variant also uses 255 as its out-of-range answer, here for (0, 25u, 100u).
        Assert.Equal(1, Module1.ShiftEncodeBitCompact(0, 10u, 100u));
        Assert.Equal(2, Module1.ShiftEncodeBitCompact(1, 5u, 100u));
        Assert.Equal(255, Module1.ShiftEncodeBitCompact(0, 25u, 100u));
    }

    [Fact]
    public void SignaturesAndChecksums()
    {
        // All-zero groups decode to 0.
        Assert.Equal(0, Module1.DecodeSignatureBits(0));
        // Groups 0,1,0,0,0: the even nibbles run 0, -1, -1 and set bit 3 of each.
        Assert.Equal(2184, Module1.DecodeSignatureBits(4));
        // 4, 40, 364 % 211, 3280 % 211 = 115; the other side multiplies by 6561 % 211 = 20.
        Assert.Equal(115u, Module1.ComputeChecksumMod(0u, 0u, 0u, 211u));
        Assert.Equal(190u, Module1.ComputeChecksumMod(0u, 0u, 1u, 211u));
    }

    [Fact]
    public void CombinationIndexRejectsWideAndAllNarrowSignatures()
    {
        // Widths that are all 1 give index 0.
        Assert.Equal(0, Module1.DecodeCombinationIndex(0x1111u, 8u, 8u, 0u));
        // Only the third width counts: 3 - 1.
        Assert.Equal(2, Module1.DecodeCombinationIndex(0x1131u, 8u, 8u, 0u));
        // A first width of 9 is rejected with -1 when the element width is 12, and widths that are
        // all 2 are rejected while nonarrow is 0.
        Assert.Equal(-1, Module1.DecodeCombinationIndex(0x9111u, 12u, 8u, 0u));
        Assert.Equal(-1, Module1.DecodeCombinationIndex(0x2222u, 12u, 8u, 0u));
        // With nonarrow set the same widths pass: 504 / 12 = 42 from the first (after the wmax
        // correction), 8 from the second, 1 from the third.
        Assert.Equal(51, Module1.DecodeCombinationIndex(0x2222u, 12u, 8u, 1u));
    }

    [Fact]
    public void CodeWordWidths()
    {
        // The same 23 gives 24 without the 0x80 flag and 32 with it, so the flag changes the
        // result.
        Assert.Equal(24, Module1.GetCodeWordWidth(23));
        Assert.Equal(16, Module1.GetCodeWordWidth(0x80 | 10));
        Assert.Equal(32, Module1.GetCodeWordWidth(0x80 | 23));
        Assert.Equal(32, Module1.GetCodeWordWidth(0x80 | 50));
        Assert.Equal(32, Module1.GetCodeWordWidth(0x80 | 77));
        Assert.Equal(16, Module1.GetCodeWordWidth(0x80 | 70));
        Assert.Equal(32, Module1.GetCodeWordWidth(0x80 | 90));
        Assert.Equal(16, Module1.GetCodeWordWidth(0x80 | 103));
    }

    [Fact]
    public void QrArithmetic()
    {
        // The second expected value is written as the XOR of 1335 and 2670, which is twice 1335.
        Assert.Equal(1335u, Module1.bch15_5_encode(1u));
        Assert.Equal(1335u ^ 2670u, Module1.bch15_5_encode(0x23u));
        Assert.Equal(26, Module1.ComputeVersionCapacity(1u));
        Assert.Equal(44, Module1.ComputeVersionCapacity(2u));
        Assert.Equal(196, Module1.ComputeVersionCapacity(7u));
        Assert.Equal(3706, Module1.ComputeVersionCapacity(40u));
        // qr_isqrt rounds down: 4 * 4 = 16 <= 17 < 25, and the largest uint gives 65535 because
        // 65536 squared is 2^32.
        Assert.Equal(4u, Module1.qr_isqrt(17u));
        Assert.Equal(65535u, Module1.qr_isqrt(uint.MaxValue));
        // The first case is a 3-4-5 triangle with a negative side; in the second the squares sum
        // to 2.5e9, past int.MaxValue, yet the expected result is exact.
        Assert.Equal(5u, Module1.qr_ihypot(-3, 4));
        Assert.Equal(50000u, Module1.qr_ihypot(40000, 30000));
        // int.MinValue has no positive int counterpart, and the test expects an OverflowException
        // for it.
        Assert.Throws<OverflowException>(() => Module1.qr_ihypot(int.MinValue, 0));
        // These values count bits: 8 is 1000 in binary, so 4; 0 gives 0; and uint.MaxValue gives
        // all 32.
        Assert.Equal(0, Module1.qr_ilog(0u));
        Assert.Equal(4, Module1.qr_ilog(8u));
        Assert.Equal(32, Module1.qr_ilog(uint.MaxValue));
    }

    [Fact]
    public void ZintCharacterClasses()
    {
        // Carriage return, '*', '>', space, a digit and an uppercase letter each give 1, while
        // lowercase 'a' gives 0.
        foreach (char c in "\r*> 5Q")
            Assert.Equal(1, Module1.isedi((byte)c));
        Assert.Equal(0, Module1.isedi((byte)'a'));
        // The inputs mix ints and chars, all cast to byte; 5 and 140 both give 90.
        Assert.Equal(new[] { 90, 97, 96, 92, 90, 96, 92 }, new[] { 5, '7', 'A', 'a', 140, 200, 240 }.Select(b => Module1.parunmodd((byte)b)));
        // Digits map to their own value and letters count from 10 upward ('C' is 12), and
        // IntToChar(12) gives 'C' back.
        Assert.Equal(12, Module1.CharToInt((sbyte)'C'));
        Assert.Equal(7, Module1.CharToInt((sbyte)'7'));
        Assert.Equal((sbyte)'C', Module1.IntToChar(12));
        Assert.Equal((sbyte)'6', Module1.IntToChar(-1));
        // Of 54, 55, 60, 74 and 129, only 54, 60 and 129 are stackable.
        Assert.Equal(new[] { 1, 0, 1, 0, 1 }, new[] { 54, 55, 60, 74, 129 }.Select(Module1.is_stackable));
    }
}
