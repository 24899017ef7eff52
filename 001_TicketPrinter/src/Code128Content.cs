using System.Text;
using System.Collections;
using System.Collections.Generic;

namespace TicketPrinter
{
    /// <summary>
    /// Holds the Code 128 symbol values for one string, computed once in the constructor. Codes
    /// returns that same array on every call.
    /// </summary>
    public class Code128Content
    {
        int[] mCodeList;

        public Code128Content(string AsciiData)
        {
            mCodeList = StringToCode128(AsciiData);
        }

        /// <summary>
        /// Returns the codes representing the encoded string
        /// </summary>
        public int[] Codes
        {
            get { return mCodeList; }

        }

        /// <summary>
        /// This function converts a string to an array of Code128 encoded integers.
        /// These codes can then be translated into the string used in the Code128 font.
        /// This is a conversion of a public domain PHP Code128 class.
        /// </summary>
        /// <param name="AsciiData">The string to convert</param>
        /// <returns>An integer array of codes</returns>
        private int[] StringToCode128(string AsciiData)
        {
            // Encoding.ASCII turns any character above 127 into '?', so non-ASCII input is encoded
            // as question marks.
            byte[] bytesToEncode = System.Text.Encoding.ASCII.GetBytes(AsciiData);

            // With empty or one-character input, the missing lookahead counts as CodeC, which
            // GetBestStartSet scores as 0.
            Code128Code.CodeSetAllowed firstNextByteCSA = (bytesToEncode.Length > 0 ? Code128Code.CodesetAllowedForChar(bytesToEncode[0]) : Code128Code.CodeSetAllowed.CodeC);

            Code128Code.CodeSetAllowed secondNextByteCSA = (bytesToEncode.Length > 1 ? Code128Code.CodesetAllowedForChar(bytesToEncode[1]) : Code128Code.CodeSetAllowed.CodeC);

            CodeSet currentCodeSet = this.GetBestStartSet(firstNextByteCSA, secondNextByteCSA);
            ArrayList codes = new ArrayList(bytesToEncode.Length + 3);  // Optimise for array size--at 
                                                                        // LEAST we'll have a length-long 
                                                                        // string plus a start code, check 
                                                                        // sum, and stop code.

            // the start code is dependent on the first two characters.

            codes.Add(Code128Code.StartCodeForCodeSet(currentCodeSet));
            // One byte can add more than one code, because CodesForChar may insert a set change
            // and updates currentCodeSet through the ref.
            for (int i = 0; i < bytesToEncode.Length; i++)
            {
                int currentChar = (int)bytesToEncode[i];

                int nextChar;
                // A nextChar of -1 tells CodesForChar it is at the last byte.
                if (bytesToEncode.Length > (i + 1))
                    nextChar = (int)bytesToEncode[i + 1];
                else
                    nextChar = -1;

                codes.AddRange(Code128Code.CodesForChar(currentChar, nextChar, ref currentCodeSet));
            }

            // The fun part... determine the checksum.
            int weightedSum = (int)codes[0];

            // The start code has weight 1 and each later code is weighted by its position. For
            // codes 104, 33, 34 the sum is 104 + 33 + 68 = 205, and 205 % 103 = 102.
            for (int i = 1; i < codes.Count; i++)
                weightedSum += (i * (int)codes[i]);

            // Once we have the weightedSum, we can take the mod 103 of it
            // to get the checksum, and append that and the stop code to 
            // the codes array.
            codes.Add(weightedSum % 103);
            // The stop code goes after the checksum and is not part of the weighted sum.
            codes.Add(Code128Code.StopCode());

            return (codes.ToArray(typeof(int)) as int[]);
        }

        /// <summary>
        /// Determines the code set to start with.
        /// </summary>
        /// <param name="csa1">The CSA of the first byte</param>
        /// <param name="csa2">The CSA of the second byte</param>
        /// <returns>
        /// CodeSet.CodeB if the determination heuristic decides that 
        /// starting CodeB has a higher character density; CodeSet.CodeA
        /// otherwise.
        /// </returns>
        private CodeSet GetBestStartSet(Code128Code.CodeSetAllowed csa1, Code128Code.CodeSetAllowed csa2)
        {
            // For each of the first two bytes, CodeA adds 1, CodeB subtracts 1 and any other value
            // adds 0.
            int startA = 0;
            startA += (csa1 == Code128Code.CodeSetAllowed.CodeA ? 1 : 0);
            startA += (csa1 == Code128Code.CodeSetAllowed.CodeB ? -1 : 0);

            startA += (csa2 == Code128Code.CodeSetAllowed.CodeA ? 1 : 0);
            startA += (csa2 == Code128Code.CodeSetAllowed.CodeB ? -1 : 0);


            // Ties, including empty input, start in CodeB. Only a lean toward A starts CodeA: A,A
            // gives 2 and CodeA, while A,B gives 0 and CodeB.
            if (startA <= 0) return CodeSet.CodeB;
            return CodeSet.CodeA;
        }
    }
}
