/*
 * Orders strings so that runs of digits compare by numeric value and other runs compare ordinally,
 * so "file9" sorts before "file10". Compare splits each string into alternating digit and
 * non-digit chunks, compares the chunks pairwise, and returns the first nonzero result; if every
 * paired chunk matches, the shorter string sorts first.
 */
using System;
using System.Collections.Generic;

namespace NemoClient.View.CallWindows
{
    public class AlphanumComparatorFast : IComparer<string>
    {
        public int Compare(string x, string y)
        {
            string s1 = x;
            // A null on either side makes the pair compare as equal, so nulls are not ordered
            // against other strings.
            if (s1 == null)
            {
                return 0;
            }

            string s2 = y;
            if (s2 == null)
            {
                return 0;
            }

            var len1 = s1.Length;
            var len2 = s2.Length;
            var marker1 = 0;
            var marker2 = 0;

            // Walk through two the strings with two markers.
            while (marker1 < len1 && marker2 < len2)
            {
                var ch1 = s1[marker1];
                var ch2 = s2[marker2];

                // Some buffers we can build up characters in for each chunk.
                var space1 = new char[len1];
                var loc1 = 0;
                var space2 = new char[len2];
                var loc2 = 0;

                // Walk through all following characters that are digits or
                // characters in BOTH strings starting at the appropriate marker.
                // Collect char arrays.
                do
                {
                    // Characters join the chunk while their digit-ness matches the chunk's first
                    // character; reaching the end of the string also ends it.
                    space1[loc1++] = ch1;
                    marker1++;

                    if (marker1 < len1)
                    {
                        ch1 = s1[marker1];
                    }
                    else
                    {
                        break;
                    }
                }        while (char.IsDigit(ch1) == char.IsDigit(space1[0]));

                do
                {
                    space2[loc2++] = ch2;
                    marker2++;

                    if (marker2 < len2)
                    {
                        ch2 = s2[marker2];
                    }
                    else
                    {
                        break;
                    }
                }
                while (char.IsDigit(ch2) == char.IsDigit(space2[0]));

                var str1 = new string(space1, 0, loc1);
                var str2 = new string(space2, 0, loc2);

                int result;

                long thisNumericChunk;
                long thatNumericChunk;
                // Numeric comparison needs both chunks to be digits and to fit in a long; a run
                // too long for a long fails TryParse and falls back to ordinal comparison.
                if (char.IsDigit(space1[0]) && char.IsDigit(space2[0])
                    && long.TryParse(str1, out thisNumericChunk) && long.TryParse(str2, out thatNumericChunk))
                {
                    result = thisNumericChunk.CompareTo(thatNumericChunk);
                }
                else
                {
                    result = string.Compare(str1, str2, StringComparison.Ordinal);
                }

                if (result != 0)
                {
                    return result;
                }
            }
            // Reached when a string runs out: for "a01" versus "a1" the chunks "01" and "1" are
            // numerically equal, so the result is 3 - 2 = 1.
            return len1 - len2;
        }
    }
}
