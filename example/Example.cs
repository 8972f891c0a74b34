// Splits TEXT at DELIMITER, trimming each piece and keeping quoted delimiters whole, and prints
// each piece with whether it is a number.
using System;

if (args.Length < 2 || args[1].Length != 1)
{
    Console.Error.WriteLine("usage: dotnet run --project example -- TEXT DELIMITER");
    return 1;
}
unsafe
{
    std.wstring text = default;
    Module1.WriteString(&text, args[0]);
    std.vector_wstring pieces = default;
    Module1.stringlistSplitString(&pieces, &text, args[1][0], StringListTrimLineType.Both, true);
    for (std.wstring* piece = pieces._Myfirst; piece != pieces._Mylast; piece++)
        Console.WriteLine(Module1.ReadString(piece) + (Module1.stringIsNumeric(piece, true, false, false) ? "\tnumeric" : "\tnot numeric"));
}
return 0;
