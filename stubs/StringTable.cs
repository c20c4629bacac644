// Stand-in for the program's hidden-string table (StringTable.GetString), whose decoder is not
// part of these sources. It decodes nothing: each call returns the number's text and a random part
// drawn once per run, so no hidden value (the login's user name and password among them) can be
// typed in.
using System;
using System.Security.Cryptography;

public static class StringTable
{
    private static readonly string runPart = DrawRunPart();

    public static string GetString(int id)
    {
        return id.ToString() + "-" + runPart;
    }

    // Digits only, so the text stays usable as a file name and as a literal in a date format.
    private static string DrawRunPart()
    {
        byte[] bytes = new byte[8];
        using (RandomNumberGenerator generator = RandomNumberGenerator.Create())
        {
            generator.GetBytes(bytes);
        }
        return (BitConverter.ToUInt64(bytes, 0) % 1000000000000000000UL).ToString("D18");
    }
}
