namespace TicketPrinter
{
    /// <summary>
    /// The Code 128 symbol values that Code128Content strings together: which code set a character
    /// needs, the start and stop codes, and the codes for one character in the current set, with a
    /// shift or a set change put in front where the character is not in that set.
    /// </summary>
    public static class Code128Code
    {
        /// <summary>
        /// The code set a character needs. CodeA: only set A holds it (control characters 0-31).
        /// CodeB: only set B holds it (lower case and the characters 96-127). CodeC: no set is
        /// needed, because both A and B hold the character (32-95), or there is no character.
        /// </summary>
        public enum CodeSetAllowed
        {
            CodeA, CodeB, CodeC
        }

        /// <summary>
        /// The symbol value of SHIFT: the next character only is read in the other set (A or B).
        /// </summary>
        private const int shiftCode = 98;

        /// <summary>
        /// The symbol value that switches to set A when read in set B.
        /// </summary>
        private const int codeACode = 101;

        /// <summary>
        /// The symbol value that switches to set B when read in set A.
        /// </summary>
        private const int codeBCode = 100;

        /// <summary>
        /// Returns the code set an ASCII character needs.
        /// </summary>
        public static CodeSetAllowed CodesetAllowedForChar(int charAscii)
        {
            if (charAscii < 32)
            {
                return CodeSetAllowed.CodeA;
            }
            if (charAscii > 95)
            {
                return CodeSetAllowed.CodeB;
            }
            return CodeSetAllowed.CodeC;
        }

        /// <summary>
        /// Returns the start code of a code set: 103 for A, 104 for B.
        /// </summary>
        public static int StartCodeForCodeSet(CodeSet codeSet)
        {
            return codeSet == CodeSet.CodeA ? 103 : 104;
        }

        /// <summary>
        /// Returns the stop code, 106.
        /// </summary>
        public static int StopCode()
        {
            return 106;
        }

        /// <summary>
        /// Returns the codes for one character. A character the current set holds gives its one
        /// value. Otherwise, when the next character (-1 at the end) also needs the other set, a
        /// set change goes first and currentCodeSet becomes the other set; if not, a SHIFT goes
        /// first and the set stays.
        /// </summary>
        public static int[] CodesForChar(int charAscii, int lookAheadAscii, ref CodeSet currentCodeSet)
        {
            CodeSetAllowed needed = CodesetAllowedForChar(charAscii);
            if (needed == CodeSetAllowed.CodeC
                || (needed == CodeSetAllowed.CodeA && currentCodeSet == CodeSet.CodeA)
                || (needed == CodeSetAllowed.CodeB && currentCodeSet == CodeSet.CodeB))
            {
                return new int[] { codeValueForChar(charAscii, currentCodeSet) };
            }

            CodeSet otherSet = (currentCodeSet == CodeSet.CodeA ? CodeSet.CodeB : CodeSet.CodeA);
            if (lookAheadAscii != -1 && CodesetAllowedForChar(lookAheadAscii) == needed)
            {
                currentCodeSet = otherSet;
                return new int[] { otherSet == CodeSet.CodeA ? codeACode : codeBCode, codeValueForChar(charAscii, otherSet) };
            }
            return new int[] { shiftCode, codeValueForChar(charAscii, otherSet) };
        }

        /// <summary>
        /// The value of a character in a set: characters 32-127 are their code less 32 in both
        /// sets; control characters 0-31 are their code plus 64 in set A.
        /// </summary>
        private static int codeValueForChar(int charAscii, CodeSet codeSet)
        {
            if (codeSet == CodeSet.CodeA && charAscii < 32)
            {
                return charAscii + 64;
            }
            return charAscii - 32;
        }
    }
}
