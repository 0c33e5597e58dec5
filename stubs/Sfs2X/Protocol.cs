// Stand-in for the SmartFox 2X wire protocol: a plain line-based text protocol shared (linked) by the
// Sfs2X client stand-in and the SfsServer stand-in. One message per line ("\n"), fields separated by
// tabs, every field escaped with Uri.EscapeDataString so a field can hold any text. Field 0 is the command.
using System;
using System.Globalization;
using System.Linq;

namespace Sfs2X.Util
{
    internal static class Protocol
    {
        public static string Encode(params string[] fields)
        {
            return string.Join("\t", fields.Select(f => Uri.EscapeDataString(f ?? "")));
        }

        public static string[] Decode(string line)
        {
            return line.Split('\t').Select(Uri.UnescapeDataString).ToArray();
        }

        public static string Str(int value) { return value.ToString(CultureInfo.InvariantCulture); }

        public static int Int(string text) { return int.Parse(text, NumberStyles.Integer, CultureInfo.InvariantCulture); }
    }
}
