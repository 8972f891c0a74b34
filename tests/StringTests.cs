/*
 * Tests native string and string-list routines in Module1 by calling them on native std string
 * structs and reading the results back into managed strings. Wide and Narrow allocate a
 * zero-filled struct and fill it with Module1.WriteString, and Pieces turns a vector of wide
 * strings back into a managed array. Within a test, one vector is reused across calls: split calls
 * replace its contents, while stringlistAppendLines adds to them.
 */
using System.Linq;
using System.Runtime.InteropServices;
using Xunit;

public unsafe class StringTests
{
    private static std.wstring* Wide(string text)
    {
        // The block is zero-filled before WriteString runs, so the struct's fields start with no
        // leftover bytes.
        std.wstring* result = (std.wstring*)NativeMemory.AllocZeroed((nuint)sizeof(std.wstring));
        Module1.WriteString(result, text);
        return result;
    }

    private static std.@string* Narrow(string text)
    {
        std.@string* result = (std.@string*)NativeMemory.AllocZeroed((nuint)sizeof(std.@string));
        Module1.WriteString(result, text);
        return result;
    }

    private static string[] Pieces(std.vector_wstring* list)
    {
        // Subtracting the typed pointers gives the element count, so three pieces yield indices 0
        // to 2, each read at its offset from _Myfirst.
        return Enumerable.Range(0, (int)(list->_Mylast - list->_Myfirst)).Select(i => Module1.ReadString(list->_Myfirst + i)).ToArray();
    }

    [Fact]
    public void SplitKeepsEveryPieceAndTrimsAsAsked()
    {
        std.vector_wstring list = default;
        // With no trimming, spaces and the empty field between the two commas are kept: " a ,,b "
        // gives " a ", "" and "b ".
        Module1.stringlistSplitString(&list, Wide(" a ,,b "), ',', StringListTrimLineType.None, false);
        Assert.Equal(new[] { " a ", "", "b " }, Pieces(&list));
        Module1.stringlistSplitString(&list, Wide(" a , b "), ',', StringListTrimLineType.Start, false);
        Assert.Equal(new[] { "a ", "b " }, Pieces(&list));
        Module1.stringlistSplitString(&list, Wide(" a , b "), ',', StringListTrimLineType.End, false);
        Assert.Equal(new[] { " a", " b" }, Pieces(&list));
        // With the last argument true, the quoted "x,y" stays one piece despite its comma, and
        // Both trims the spaces around it while keeping the quotes.
        Module1.stringlistSplitString(&list, Wide(" \"x,y\" ,z"), ',', StringListTrimLineType.Both, true);
        Assert.Equal(new[] { "\"x,y\"", "z" }, Pieces(&list));
        // Empty input yields one empty piece, not an empty list.
        Module1.stringlistSplitString(&list, Wide(""), ',', StringListTrimLineType.None, false);
        Assert.Equal(new[] { "" }, Pieces(&list));
        // The separator only matches as a whole, so the single ':' in "b:c" does not split.
        Module1.stringlistSplitStringByString(&list, Wide("a::b:c"), Wide("::"), StringListTrimLineType.None);
        Assert.Equal(new[] { "a", "b:c" }, Pieces(&list));
        Module1.stringlistSplitStringByString(&list, Wide("a::b"), Wide(""), StringListTrimLineType.None);
        Assert.Equal(new[] { "a::b" }, Pieces(&list));
    }

    [Fact]
    public void FindsElementsByValueAndByName()
    {
        std.vector_wstring list = default;
        Module1.stringlistSplitString(&list, Wide("Width=10,height=5,x"), ',', StringListTrimLineType.None, false);
        std.vector_wstring_iterator iterator;
        // A false flag matches "X" against "x" at index 2; with true the case differs and the end
        // iterator _Mylast is returned.
        Module1.stringlistIterOfString(&iterator, &list, Wide("X"), false);
        Assert.True(iterator._Ptr == list._Myfirst + 2);
        std.vector_wstring_const_iterator constIterator;
        Module1.stringlistIterOfString(&constIterator, &list, Wide("X"), true);
        Assert.True(constIterator._Ptr == list._Mylast);
        Assert.Equal(2ul, Module1.stringlistIndexOfString(&list, Wide("x"), true));
        // A miss is reported as ulong.MaxValue.
        Assert.Equal(ulong.MaxValue, Module1.stringlistIndexOfString(&list, Wide("x="), true));
        // Only the part before '=' is compared, so "width" matches "Width" only when case is
        // ignored; "x" has no '=' and so has no name.
        Assert.Equal(0ul, Module1.stringlistIndexOfName(&list, Wide("width"), '=', false));
        Assert.Equal(ulong.MaxValue, Module1.stringlistIndexOfName(&list, Wide("width"), '=', true));
        Assert.Equal(ulong.MaxValue, Module1.stringlistIndexOfName(&list, Wide("x"), '=', false));
    }

    [Fact]
    public void LinesArrivingInTwoChunksComeOutWhole()
    {
        std.vector_wstring list = default;
        // The unfinished "tw" is held and joined with "o" from the next chunk; both "\r\n" and
        // "\n" end lines, and the trailing "\n" leaves an empty last entry.
        Module1.stringlistAppendLines(&list, Wide("one\r\ntw"), true);
        Module1.stringlistAppendLines(&list, Wide("o\nthree\n"), true);
        Assert.Equal(new[] { "one", "two", "three", "" }, Pieces(&list));
        Module1.stringlistAppendLines(&list, Wide("four"), false);
        // "four" becomes a new fifth entry after the empty one.
        Assert.Equal("four", Pieces(&list)[4]);
    }

    [Fact]
    public void ReplacesEveryMatch()
    {
        std.@string* narrow = Narrow("aXaxé");
        // Ignoring case, both 'X' and 'x' become '-', and 'é' is untouched.
        Module1.stringReplaceAllInPlace(narrow, (sbyte)'x', (sbyte)'-', true);
        Assert.Equal("a-a-é", Module1.ReadString(narrow));
        // Each "a-" becomes "a-a-" without the inserted text being searched again: "a-a-é" becomes
        // "a-a-a-a-é".
        Module1.stringReplaceAllInPlace(narrow, Narrow("A-"), Narrow("a-a-"), true);
        Assert.Equal("a-a-a-a-é", Module1.ReadString(narrow));
        Module1.stringReplaceAllInPlace(narrow, Narrow("É"), Narrow("e"), true);
        // Neither "É" against "é" nor an empty pattern changes the text, as the next assertion
        // shows.
        Module1.stringReplaceAllInPlace(narrow, Narrow(""), Narrow("e"), true);
        Assert.Equal("a-a-a-a-é", Module1.ReadString(narrow));

        std.wstring* wide = Wide("abAB");
        // Case-sensitive, so only 'a' becomes 'c', giving "cbAB", and removing "cb" leaves "AB".
        Module1.stringReplaceAllInPlace(wide, 'a', 'c', false);
        Module1.stringReplaceAllInPlace(wide, Wide("cb"), Wide(""), false);
        Assert.Equal("AB", Module1.ReadString(wide));
    }

    [Fact]
    public void StartsEndsAndFindsNth()
    {
        Assert.True(Module1.stringStartsWith(Narrow("Hello"), Narrow("hE"), true));
        Assert.False(Module1.stringStartsWith(Narrow("Hello"), Narrow("hE"), false));
        // An empty prefix matches, while a prefix longer than the text does not.
        Assert.True(Module1.stringStartsWith(Wide("Hello"), Wide(""), false));
        Assert.False(Module1.stringStartsWith(Wide("He"), Wide("Hello"), false));
        Assert.True(Module1.stringEndsWith(Wide("Hello"), Wide("LO"), true));
        Assert.False(Module1.stringEndsWith(Wide("lo"), Wide("Hello"), true));
        // Searching from index 1 with case ignored, the matches are at 2 and 4, so the 2nd is 4
        // and a 3rd does not exist.
        Assert.Equal(4ul, Module1.stringFindNth(Wide("xaXax"), 'x', true, 1ul, 2));
        Assert.Equal(4ul, Module1.stringFindNth(Wide("xaXax"), 'x', false, 1ul, 1));
        Assert.Equal(ulong.MaxValue, Module1.stringFindNth(Wide("xaXax"), 'x', true, 1ul, 3));
    }

    [Fact]
    public void NumericAndHex()
    {
        // The flags allow a decimal point, surrounding whitespace and more than one point; a sign
        // alone or empty text is never numeric.
        Assert.True(Module1.stringIsNumeric(Wide("-1.5"), true, false, false));
        Assert.False(Module1.stringIsNumeric(Wide("1.5"), false, false, false));
        Assert.False(Module1.stringIsNumeric(Wide("1.2.3"), true, false, false));
        Assert.True(Module1.stringIsNumeric(Wide("1.2.3"), true, false, true));
        Assert.True(Module1.stringIsNumeric(Wide(" 12 "), false, true, false));
        Assert.False(Module1.stringIsNumeric(Wide(" 12"), false, false, false));
        Assert.False(Module1.stringIsNumeric(Wide("-"), true, false, false));
        Assert.False(Module1.stringIsNumeric(Wide(""), true, true, true));
        Assert.True(Module1.stringIsHex(Narrow("0aF9"), false));
        // The flag lets surrounding spaces and tabs pass; a 'g' or empty text fails.
        Assert.True(Module1.stringIsHex(Narrow(" 0aF9\t"), true));
        Assert.False(Module1.stringIsHex(Narrow(" 0a"), false));
        Assert.False(Module1.stringIsHex(Narrow("0g"), false));
        Assert.False(Module1.stringIsHex(Narrow(""), true));
    }
}
