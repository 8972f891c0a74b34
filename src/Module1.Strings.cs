/*
 * Bridges native narrow and wide strings, and vectors of wide strings, to .NET strings. Most
 * operations read the characters into a managed string with ReadString, do the work there, and
 * store the result with WriteString, which frees the old buffer and takes a new one from @new.
 * Every string header handed in must therefore hold a null pointer or one from @new. Character
 * comparisons go through the delegates built by NarrowEqual or WideEqual and are applied by
 * MatchAt. The list operations rebuild a vector in place through ReplaceStringList and
 * AppendString.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

internal partial class Module1
{
    /// <summary>
    /// Reads a narrow string's characters, one byte each.
    /// </summary>
    internal static unsafe string ReadString(std.@string* source)
    {
        // Latin1 maps each byte 0-255 to the char of the same value, so a byte read as sbyte -1
        // comes back as char 255, and WriteString turns it back into byte 255.
        return new string(source->_Ptr, 0, (int)source->_Mysize, Encoding.Latin1);
    }

    /// <summary>
    /// Gives target its own zero-terminated copy of value's characters, one byte each, and frees
    /// the characters it held (a new string's pointer must be null).
    /// </summary>
    internal static unsafe void WriteString(std.@string* target, string value)
    {
        free(target->_Ptr);
        // The extra byte holds the terminating zero written below, while _Mysize counts only the
        // characters; chars above 255 become '?' under Latin1's replacement fallback.
        target->_Ptr = (sbyte*)@new((ulong)value.Length + 1ul);
        Encoding.Latin1.GetBytes(value, new Span<byte>(target->_Ptr, value.Length));
        target->_Ptr[value.Length] = 0;
        target->_Mysize = (ulong)value.Length;
    }

    internal static unsafe string ReadString(std.wstring* source)
    {
        return new string(source->_Ptr, 0, (int)source->_Mysize);
    }

    internal static unsafe void WriteString(std.wstring* target, string value)
    {
        free(target->_Ptr);
        // The size is two bytes per char plus one char for the terminator, so "ab" takes (2 + 1) *
        // 2 = 6 bytes.
        target->_Ptr = (char*)@new(((ulong)value.Length + 1ul) * 2ul);
        value.CopyTo(new Span<char>(target->_Ptr, value.Length));
        target->_Ptr[value.Length] = '\0';
        target->_Mysize = (ulong)value.Length;
    }

    // Narrow characters arrive here as the chars 0-255 that ReadString gives them.
    private static unsafe Func<char, char, bool> NarrowEqual(bool caseInsensitive)
    {
        // The chars are cast back to sbyte, so 255 becomes -1 again and CharEqualsIgnoreCase sees
        // the byte the narrow string held; the direct char comparison gives the same answer as
        // comparing the bytes.
        return caseInsensitive ? (a, b) => CharEqualsIgnoreCase(null, (sbyte)a, (sbyte)b) : (a, b) => a == b;
    }

    private static unsafe Func<char, char, bool> WideEqual(bool caseInsensitive)
    {
        return caseInsensitive ? (a, b) => CharEqualsIgnoreCase(null, a, b) : (a, b) => a == b;
    }

    /// <summary>
    /// Returns true only when find fits wholly inside text from index; a negative index, as
    /// EndsWith gets when search is longer than working, or one that runs past the end gives false
    /// rather than throwing. An empty find matches at any index from 0 to text.Length.
    /// </summary>
    private static bool MatchAt(string text, int index, string find, Func<char, char, bool> equal)
    {
        if (index < 0 || index + find.Length > text.Length)
            return false;
        for (int i = 0; i < find.Length; i++)
        {
            if (!equal(text[index + i], find[i]))
                return false;
        }
        return true;
    }

    /// <summary>
    /// Replaces each match left to right; the replacement text is not searched again.
    /// </summary>
    private static string ReplaceAll(string text, string find, string replacement, Func<char, char, bool> equal)
    {
        // An empty find would match at every index without moving past anything, so text is
        // returned unchanged.
        if (find.Length == 0)
            return text;
        StringBuilder result = new StringBuilder();
        for (int i = 0; i < text.Length;)
        {
            // Matches never overlap: with text "aaa", find "aa" and replacement "b", the match at
            // 0 appends "b" and i jumps to 2; "aa" no longer fits there, so "a" is appended,
            // giving "ba".
            if (MatchAt(text, i, find, equal))
            {
                result.Append(replacement);
                i += find.Length;
            }
            else
            {
                result.Append(text[i++]);
            }
        }
        return result.ToString();
    }

    /// <summary>
    /// Changes happen byte by byte in the existing buffer, so the length and pointer stay as they
    /// were; only characters equal to find under the chosen comparison are overwritten.
    /// </summary>
    internal static unsafe void ReplaceAllInPlace(std.@string* ioWorking, sbyte find, sbyte replacement, bool caseInsensitive)
    {
        for (ulong i = 0ul; i < ioWorking->_Mysize; i++)
        {
            if (caseInsensitive ? CharEqualsIgnoreCase(null, ioWorking->_Ptr[i], find) : ioWorking->_Ptr[i] == find)
                ioWorking->_Ptr[i] = replacement;
        }
    }

    internal static unsafe void ReplaceAllInPlace(std.wstring* ioWorking, char find, char replacement, bool caseInsensitive)
    {
        for (ulong i = 0ul; i < ioWorking->_Mysize; i++)
        {
            if (caseInsensitive ? CharEqualsIgnoreCase(null, ioWorking->_Ptr[i], find) : ioWorking->_Ptr[i] == find)
                ioWorking->_Ptr[i] = replacement;
        }
    }

    /// <summary>
    /// Unlike the single-character overloads, this goes through a managed copy and WriteString, so
    /// ioWorking gets a new buffer and any earlier pointer to its characters is freed.
    /// </summary>
    internal static unsafe void ReplaceAllInPlace(std.@string* ioWorking, std.@string* find, std.@string* replacement, bool caseInsensitive)
    {
        WriteString(ioWorking, ReplaceAll(ReadString(ioWorking), ReadString(find), ReadString(replacement), NarrowEqual(caseInsensitive)));
    }

    internal static unsafe void ReplaceAllInPlace(std.wstring* ioWorking, std.wstring* find, std.wstring* replacement, bool caseInsensitive)
    {
        WriteString(ioWorking, ReplaceAll(ReadString(ioWorking), ReadString(find), ReadString(replacement), WideEqual(caseInsensitive)));
    }

    internal static unsafe bool StartsWith(std.@string* working, std.@string* search, bool caseInsensitive)
    {
        return MatchAt(ReadString(working), 0, ReadString(search), NarrowEqual(caseInsensitive));
    }

    internal static unsafe bool StartsWith(std.wstring* working, std.wstring* search, bool caseInsensitive)
    {
        return MatchAt(ReadString(working), 0, ReadString(search), WideEqual(caseInsensitive));
    }

    internal static unsafe bool EndsWith(std.wstring* working, std.wstring* search, bool caseInsensitive)
    {
        string text = ReadString(working);
        string find = ReadString(search);
        // When search is longer than working the index is negative and MatchAt gives false; an
        // empty search matches at text.Length and gives true.
        return MatchAt(text, text.Length - find.Length, find, WideEqual(caseInsensitive));
    }

    /// <summary>
    /// occurrence counts down at each match from start, and the index of the match that brings it
    /// to zero is returned; for example "a,b,c" with ',' and occurrence 2 gives 3. When there is no
    /// such match, or when start is at or past the end, the result is ulong.MaxValue.
    /// </summary>
    internal static unsafe ulong FindNth(std.wstring* working, char find, bool caseInsensitive, ulong start, short occurrence)
    {
        Func<char, char, bool> equal = WideEqual(caseInsensitive);
        for (ulong i = start; i < working->_Mysize; i++)
        {
            if (equal(working->_Ptr[i], find) && --occurrence == 0)
                return i;
        }
        return ulong.MaxValue;
    }

    internal static unsafe bool IsNumeric(std.wstring* working, bool emptyOK, bool signOK, bool whitespaceOK, bool decimalOK, bool allowMultipleDecimals)
    {
        string text = ReadString(working);
        if (whitespaceOK)
            text = text.Trim();
        if (text.Length == 0)
            return emptyOK;
        // A leading sign is skipped only when signOK; otherwise '+' or '-' fails in the loop as
        // neither a digit nor a dot.
        int i = signOK && (text[0] == '+' || text[0] == '-') ? 1 : 0;
        int digits = 0;
        int decimals = 0;
        // A '.' passes only when decimalOK, and the post-increment lets the first dot through
        // while failing any later one unless allowMultipleDecimals; for example "1.2.3" fails at
        // its second dot.
        for (; i < text.Length; i++)
        {
            if (char.IsAsciiDigit(text[i]))
                digits++;
            else if (text[i] != '.' || !decimalOK || (decimals++ > 0 && !allowMultipleDecimals))
                return false;
        }
        // At least one digit is required, so "-" or "+." returns false even when every character
        // passed the loop.
        return digits > 0;
    }

    internal static unsafe bool IsHex(std.@string* working, bool whitespaceOK)
    {
        string text = ReadString(working);
        if (whitespaceOK)
            text = text.Trim();
        // Text that is empty after the optional trim gives false, since this method has no
        // emptyOK; a "0x" prefix fails because 'x' is not a hex digit.
        return text.Length > 0 && text.All(char.IsAsciiHexDigit);
    }

    /// <summary>
    /// Adds a copy of value at the end of the list, growing its storage as needed.
    /// </summary>
    private static unsafe void AppendString(std.vector_wstring* list, string value)
    {
        // A full list grows to a capacity of 4 at first and then doubles (4, 8, 16). The wstring
        // headers are moved as raw bytes and keep their character pointers, so the old array is
        // freed without freeing any characters.
        if (list->_Mylast == list->_Myend)
        {
            long count = list->_Mylast - list->_Myfirst;
            long capacity = count == 0L ? 4L : count * 2L;
            std.wstring* grown = (std.wstring*)@new((ulong)(capacity * sizeof(std.wstring)));
            Buffer.MemoryCopy(list->_Myfirst, grown, capacity * sizeof(std.wstring), count * sizeof(std.wstring));
            free(list->_Myfirst);
            list->_Myfirst = grown;
            list->_Mylast = grown + count;
            list->_Myend = grown + capacity;
        }
        // Memory from @new is not zeroed, and WriteString frees whatever pointer it finds, so the
        // new slot's pointer is cleared first.
        list->_Mylast->_Ptr = null;
        WriteString(list->_Mylast++, value);
    }

    private static unsafe void ReplaceStringList(std.vector_wstring* list, IEnumerable<string> pieces, StringListTrimLineType trimLineType)
    {
        // The old elements' characters are freed and the list is emptied, while its array and
        // capacity are kept for reuse.
        for (std.wstring* item = list->_Myfirst; item != list->_Mylast; item++)
            free(item->_Ptr);
        list->_Mylast = list->_Myfirst;
        foreach (string piece in pieces)
        {
            // The trim type is tested as flags: Both (3) contains Start (1) and End (2), so both
            // sides are trimmed, and None trims nothing.
            string trimmed = (trimLineType & StringListTrimLineType.Start) != 0 ? piece.TrimStart() : piece;
            AppendString(list, (trimLineType & StringListTrimLineType.End) != 0 ? trimmed.TrimEnd() : trimmed);
        }
    }

    internal static unsafe void SplitString(std.vector_wstring* outResult, std.wstring* working, char delimiter, StringListTrimLineType trimLineType, bool checkForQuotedDelimiters)
    {
        string text = ReadString(working);
        List<string> pieces = new List<string>();
        bool quoted = false;
        int start = 0;
        for (int i = 0; i < text.Length; i++)
        {
            // A quote only toggles the state and stays in the piece, so a delimiter inside quotes
            // does not split. For example a,"b,c",d split at ',' gives a, "b,c" with its quotes,
            // and d. An unclosed quote keeps everything after it in the last piece.
            if (checkForQuotedDelimiters && text[i] == '"')
            {
                quoted = !quoted;
            }
            else if (text[i] == delimiter && !quoted)
            {
                pieces.Add(text.Substring(start, i - start));
                start = i + 1;
            }
        }
        // The last piece is always added, so empty text gives one empty piece, and "a," gives "a"
        // and an empty piece.
        pieces.Add(text.Substring(start));
        ReplaceStringList(outResult, pieces, trimLineType);
    }

    /// <summary>
    /// Unlike SplitString, this ignores quotes and splits at every occurrence of the whole
    /// delimiter string.
    /// </summary>
    internal static unsafe void SplitStringByString(std.vector_wstring* outResult, std.wstring* working, std.wstring* delimiter, StringListTrimLineType trimLineType)
    {
        // An empty delimiter leaves the text whole.
        ReplaceStringList(outResult, ReadString(working).Split(ReadString(delimiter)), trimLineType);
    }

    /// <summary>
    /// The index of the first element that equals text, or only begins with it when whole is
    /// false; notFound when there is none.
    /// </summary>
    private static unsafe ulong IndexOfMatch(std.vector_wstring* working, string text, bool whole, bool caseSensitive, ulong notFound)
    {
        // The flag is inverted because the equality helpers take a case-insensitive flag, while
        // this method takes a case-sensitive one.
        Func<char, char, bool> equal = WideEqual(!caseSensitive);
        for (std.wstring* item = working->_Myfirst; item != working->_Mylast; item++)
        {
            string element = ReadString(item);
            if ((!whole || element.Length == text.Length) && MatchAt(element, 0, text, equal))
                return (ulong)(item - working->_Myfirst);
        }
        return notFound;
    }

    internal static unsafe void IterOfString(std.vector_wstring_iterator* result, std.vector_wstring* working, std.wstring* find, bool caseSensitive)
    {
        // The element count is passed as notFound, so a miss gives _Myfirst plus the count, which
        // is the end pointer _Mylast.
        result->_Ptr = working->_Myfirst + IndexOfString(working, find, caseSensitive, (ulong)(working->_Mylast - working->_Myfirst));
    }

    internal static unsafe void IterOfString(std.vector_wstring_const_iterator* result, std.vector_wstring* working, std.wstring* find, bool caseSensitive)
    {
        result->_Ptr = working->_Myfirst + IndexOfString(working, find, caseSensitive, (ulong)(working->_Mylast - working->_Myfirst));
    }

    internal static unsafe ulong IndexOfString(std.vector_wstring* working, std.wstring* find, bool caseSensitive, ulong notFound)
    {
        return IndexOfMatch(working, ReadString(find), true, caseSensitive, notFound);
    }

    internal static unsafe ulong IndexOfName(std.vector_wstring* working, std.wstring* name, char delimiter, bool caseSensitive, ulong notFound)
    {
        // The delimiter is appended to the name before the prefix test, so with name "port" and
        // '=' an element "port=80" matches and "portal=1" does not.
        return IndexOfMatch(working, ReadString(name) + delimiter, false, caseSensitive, notFound);
    }

    internal static unsafe void AppendLines(std.vector_wstring* ioResult, std.wstring* lines, bool appendFirstLineToLast)
    {
        // "\r\n" becomes "\n" before the split, so both line endings give the same pieces, while a
        // lone '\r' stays in the text; empty lines give one empty piece.
        string[] pieces = ReadString(lines).Replace("\r\n", "\n").Split('\n');
        int first = 0;
        // The first piece is joined to the last element only when the list already has one; on an
        // empty list it is appended as its own element like the rest.
        if (appendFirstLineToLast && ioResult->_Mylast != ioResult->_Myfirst)
        {
            std.wstring* last = ioResult->_Mylast - 1;
            WriteString(last, ReadString(last) + pieces[0]);
            first = 1;
        }
        for (int i = first; i < pieces.Length; i++)
            AppendString(ioResult, pieces[i]);
    }
}
