/*
 * Guesses the text encoding of a string and returns its decoded text through the out parameter.
 * The string is first turned back into bytes with Encoding.Default. The bytes are then checked in
 * order for a byte order mark, a UTF-8 multibyte pattern, a high share of zero bytes suggesting
 * UTF-16, and a charset= or encoding= declaration, with Encoding.Default used when none matches.
 * taster limits how many leading bytes the guessing steps examine, but the text is decoded from
 * every byte after any byte order mark.
 */
using System;
using System.Text;

namespace VellaLix.Utils.Common
{
    public class StringEncoding
    {
        public static Encoding DetectStringEncoding(string str, out string text, int taster = 1000)
        {
            // The result depends on the system's default code page, because that is how the string
            // is converted to bytes.
            byte[] bytes = Encoding.Default.GetBytes(str);

            //by BOM:
            if (bytes.Length >= 4 && bytes[0] == 0x00 && bytes[1] == 0x00 && bytes[2] == 0xfe && bytes[3] == 0xff)         // UTF-32BE
            {
                text = Encoding.GetEncoding("utf-32BE").GetString(bytes, 4, bytes.Length - 4);
                return Encoding.GetEncoding("utf-32BE");
            }
            // The four-byte UTF-32 marks are tested before the two-byte UTF-16 marks because the
            // little-endian UTF-32 mark begins with the little-endian UTF-16 mark. The mark bytes
            // are skipped when the text is decoded.
            if (bytes.Length >= 4 && bytes[0] == 0xff && bytes[1] == 0xfe && bytes[2] == 0x00 && bytes[3] == 0x00)         // UTF-32
            {
                text = Encoding.UTF32.GetString(bytes, 4, bytes.Length - 4);
                return Encoding.UTF32;
            }
            if (bytes.Length >= 2 && bytes[0] == 0xfe && bytes[1] == 0xff)                                                 // UTF-16BE
            {
                text = Encoding.BigEndianUnicode.GetString(bytes, 2, bytes.Length - 2);
                return Encoding.BigEndianUnicode;
            }
            if (bytes.Length >= 2 && bytes[0] == 0xff && bytes[1] == 0xfe)                                                 // UTF-16
            {
                text = Encoding.Unicode.GetString(bytes, 2, bytes.Length - 2);
                return Encoding.Unicode;
            }
            if (bytes.Length >= 3 && bytes[0] == 0xef && bytes[1] == 0xbb && bytes[2] == 0xbf)                            // UTF-8
            {
                text = Encoding.UTF8.GetString(bytes, 3, bytes.Length - 3);
                return Encoding.UTF8;
            }
            if (bytes.Length >= 3 && bytes[0] == 0x2b && bytes[1] == 0x2f && bytes[2] == 0x76)                            // UTF-7
            {
                text = Encoding.UTF7.GetString(bytes, 3, bytes.Length - 3);
                return Encoding.UTF7;
            }

            //by guess:
            if (taster == 0 || taster > bytes.Length) taster = bytes.Length;                                            // 0 means all
            // A taster of 0, or one larger than the data, means all bytes. The scan stops four
            // bytes short of taster so that lookahead up to i+3 stays inside the array, and those
            // last bytes go unchecked. b_utf8 ends true only if a multibyte sequence was seen and
            // no invalid byte followed, so pure ASCII falls through. Example: C3 A9 41 42 43 44
            // with taster 6 scans only i=0, finds a two-byte sequence and returns UTF-8.
            int i = 0;
            bool b_utf8 = false;
            while (i < taster - 4)
            {
                if (bytes[i] <= 0x7f) i += 1;                                                                           // 00 -- 7f
                else if (bytes[i] >= 0xc2 && bytes[i] <= 0xdf && bytes[i + 1] >= 0x80 && bytes[i + 1] < 0xc0)
                {   i += 2; b_utf8 = true; }                                                                            // c2 -- df 80 -- bf
                else if (bytes[i] >= 0xe0 && bytes[i] <= 0xef && bytes[i + 1] >= 0x80 && bytes[i + 1] < 0xc0
                      && bytes[i + 2] >= 0x80 && bytes[i + 2] < 0xc0)
                {   i += 3; b_utf8 = true; }                                                                            // e0 -- ef 80 -- bf 80 -- bf
                else if (bytes[i] >= 0xf0 && bytes[i] <= 0xf4 && bytes[i + 1] >= 0x80 && bytes[i + 1] < 0xc0
                      && bytes[i + 2] >= 0x80 && bytes[i + 2] < 0xc0 && bytes[i + 3] >= 0x80 && bytes[i + 3] < 0xc0)
                {   i += 4; b_utf8 = true; }                                                                            // f0 -- f4 80 -- bf 80 -- bf 80 -- bf
                else { b_utf8 = false; break; }
            }
            if (b_utf8) { text = Encoding.UTF8.GetString(bytes); return Encoding.UTF8; }          // UTF-8

            // Zero bytes are counted at every other position but divided by taster, not by the
            // number of positions sampled. With taster 100, more than 10 zeros among the 50 even
            // positions are needed. Even positions are tested first, so big-endian wins when both
            // tests would pass. An empty string gives 0/0, which is NaN and fails both tests.
            double threshold = 0.1;                                                          // threshold of [0x00]/[total bytes], 10% here
            int count = 0;

            // UTF-16 BE?
            for (int j = 0; j < taster; j = j + 2)
            {
                if (bytes[j] == 0x00) count++;          // UTF-16(LE/BE) contain more [0x00] than other text encoding
            }
            if ((double)count / taster > threshold) { text = Encoding.BigEndianUnicode.GetString(bytes); return Encoding.BigEndianUnicode; }

            // UTF-16 LE?
            count = 0;
            for (int j = 1; j < taster; j = j + 2)
            {
                if (bytes[j] == 0x00) count++;
            }
            if ((double)count / taster > threshold) { text = Encoding.Unicode.GetString(bytes); return Encoding.Unicode; }

            // xml? html?
            for (int j = 0; j < taster - 9; j++)
            {
                // Looks for 'charset=' or 'encoding=' in any letter case. The loop bound taster -
                // 9 keeps the lookahead of up to nine bytes in range.
                if (
                    ((bytes[j] == 0x63 || bytes[j] == 0x43)
                  && (bytes[j + 1] == 0x68 || bytes[j + 1] == 0x48)
                  && (bytes[j + 2] == 0x61 || bytes[j + 2] == 0x41)
                  && (bytes[j + 3] == 0x72 || bytes[j + 3] == 0x52)
                  && (bytes[j + 4] == 0x73 || bytes[j + 4] == 0x53)
                  && (bytes[j + 5] == 0x65 || bytes[j + 5] == 0x45)
                  && (bytes[j + 6] == 0x74 || bytes[j + 6] == 0x54)
                  && bytes[j + 7] == 0x3d)                                  // xml: charset="xxxx"
                  ||
                  ((bytes[j] == 0x65 || bytes[j] == 0x45)
                && (bytes[j + 1] == 0x6e || bytes[j + 1] == 0x4e)
                && (bytes[j + 2] == 0x63 || bytes[j + 2] == 0x43)
                && (bytes[j + 3] == 0x6f || bytes[j + 3] == 0x4f)
                && (bytes[j + 4] == 0x64 || bytes[j + 4] == 0x44)
                && (bytes[j + 5] == 0x69 || bytes[j + 5] == 0x49)
                && (bytes[j + 6] == 0x6e || bytes[j + 6] == 0x4e)
                && (bytes[j + 7] == 0x67 || bytes[j + 7] == 0x47)
                && bytes[j + 8] == 0x3d                                 // html: encoding="xxxx"
                ))
                {
                    // Moves j past the '=', since 'charset=' is 8 bytes and 'encoding=' is 9, then
                    // skips one opening double or single quote.
                    if (bytes[j] == 0x63 || bytes[j] == 0x43) j = j + 8;
                    else j = j + 9;
                    if (bytes[j] == 0x22 || bytes[j] == 0x27) j++;

                    int index = j;
                    // Collects the name from letters, digits, '_' and '-', stopping at the first
                    // other byte or at taster; charset="utf-8" yields utf-8.
                    while (true && j < taster)
                    {
                        if (
                            bytes[j] == 0x5f || bytes[j] == 0x2d             // _ -
                         || (bytes[j] >= 0x30 && bytes[j] <= 0x39)          // 0123456789
                         || (bytes[j] >= 0x61 && bytes[j] <= 0x7a)          // abcdefghijklmnopqrstuvwxyz
                         || (bytes[j] >= 0x41 && bytes[j] <= 0x5a)           // ABCDEFGHIJKLMNOPQRSTUVWXYZ
                         )
                            j++;
                        else break;
                    }
                    byte[] charset = new byte[j - index];

                    Array.Copy(bytes, index, charset, 0, j - index);

                    // An unrecognized name makes GetEncoding throw, and the catch then ends the
                    // search so the default encoding is used.
                    try
                    {
                        string str_charset = Encoding.ASCII.GetString(charset);
                        text = Encoding.GetEncoding(str_charset).GetString(bytes);
                        return Encoding.GetEncoding(str_charset);
                    }
                    catch { break; }
                }
            }

            // default:
            text = Encoding.Default.GetString(bytes);
            return Encoding.Default;
        }
    }
}
