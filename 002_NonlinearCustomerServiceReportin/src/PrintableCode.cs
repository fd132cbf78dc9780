/*
 * Converts a 64-bit value to and from a printable base-32 code. Thirteen characters carry the
 * value in 5-bit groups and one leading character holds their XOR checksum, with dashes between
 * groups. The Text getter encodes Value. The setter cleans the input, decodes it and checks the
 * checksum, throwing InvalidCodeException for a wrong length, an unknown character or a checksum
 * mismatch.
 */
using System;
using System.Globalization;
using System.Text;
using Nonlinear.CustomerService.Reporting.Properties;

namespace Nonlinear.CustomerService.Reporting
{
    internal class PrintableCode : IPrintableCode
    {
        // Each base 32 character represents 5 bits.  5*13 = 65, so 13 characters
        // hold the 64 bit value and a 14th character holds an xor checksum.
        private const int bitsPerCharacter = 5;

        /// <summary>
        /// Thirteen value characters plus the checksum character placed in front of them.
        /// </summary>
        private const int numberOfCharacters = 14;
        private const uint mask = 0x1F;

        /// <summary>
        /// The 32 characters used for encoding.  I and O are left out because
        /// they are ambigous with 1 and 0; 0 and U are not used either.
        /// </summary>
        private static readonly char[] alphanums = {
			'A', 'B', 'C', 'D', 'E', 'F', 'G', 'H', 'J', 'K', 'L', 'M', 'N', 'P', 
			'Q', 'R', 'S', 'T', 'V', 'W', 'X', 'Y', 'Z',
			'1', '2', '3', '4', '5', '6', '7', '8', '9'};

        private ulong value;

        /// <summary>
        /// Value stays 0, which encodes as AAA-AAAA-AAAA-AAA.
        /// </summary>
        public PrintableCode()
        {
        }

        /// <summary>
        /// Parses through the Text setter, so an unparsable code throws InvalidCodeException from
        /// the constructor.
        /// </summary>
        public PrintableCode(string code)
        {
            Text = code;
        }

        [CLSCompliant(false)]
        public PrintableCode(ulong value)
        {
            this.value = value;
        }

        [CLSCompliant(false)]
        public ulong Value {
            get { return value; }
        }

        public string Text
        {
            get {
                return CodeFromValue(value);
            }

            set  {
                this.value = ValueFromCode(value);
            }
        }

        /// <summary>
        /// Takes the low 5 bits thirteen times, XORs each group into the checksum and prepends its
        /// character. The highest group therefore ends up first, and the checksum, prepended last,
        /// leads the code. Value 1 gives BAA-AAAA-AAAA-AAB.
        /// </summary>
        private static string CodeFromValue(ulong value)
        {
            var codeString = new StringBuilder();
            ulong ulValue = value;
            uint checksum = 0;
            for (int i = 0; i < numberOfCharacters-1 ; ++i)
            {
                uint encode = (uint) (ulValue & mask);
                checksum ^= encode;
                InsertCharacter(codeString, encode);
                ulValue = ulValue >> bitsPerCharacter;
            }
            InsertCharacter(codeString, checksum);

            return codeString.ToString();
        }

        private static void InsertCharacter(StringBuilder codeString, uint encode)
        {
            // A dash goes in when the current length, dashes included, is 3, 8 or 13, which gives
            // groups of 3, 4, 4 and 3 characters.
            if (NeedsPunctuation(codeString.Length))
                codeString.Insert(0, '-');
            codeString.Insert(0, EncodedCharacter(encode));
        }

        private static bool NeedsPunctuation(int index)
        {
            return (index%bitsPerCharacter) == (bitsPerCharacter-2);
        }

        private static ulong ValueFromCode(string code)
        {
            code = CleanCode(code);
            
            // Length is checked after cleaning, so spaces, dashes and letter case do not affect
            // it.
            if (code.Length < numberOfCharacters)
                throw new InvalidCodeException(string.Format(CultureInfo.CurrentCulture, Resources.CodeShort, numberOfCharacters));

            if (code.Length > numberOfCharacters)
                throw new InvalidCodeException(string.Format(CultureInfo.CurrentCulture, Resources.CodeLong, numberOfCharacters));

            ulong value = 0;
            uint checksum = 0;
            // Starts at index 1 because index 0 holds the checksum; each step shifts in the next
            // 5-bit group, most significant first.
            for (int i = 1; i < numberOfCharacters; ++i)
            {
                value = value << bitsPerCharacter;
                uint number = DecodedNumber(code[i]);
                value +=  number;
                checksum ^= number;
            }
            if (checksum != DecodedNumber(code[0]))
                throw new InvalidCodeException(Resources.CodeFailedChecksum);
            return value;
        }

        private static string CleanCode(string code)
        {
            code = code.Replace(" ", "");
            code = code.Replace("-", "");
            code = code.ToUpperInvariant().Replace("I", "1"); // The only ambiguity
            return code;
        }

        private static char EncodedCharacter(uint number)
        {
            return alphanums[number];
        }

        private static uint DecodedNumber(char character)
        {
            // The position in the table is the 5-bit value, so a linear search over the 32 entries
            // decodes the character.
            for (uint i = 0; i < alphanums.Length; ++i)
            {
                if (alphanums[i] == char.ToUpperInvariant(character))
                    return i;
            }
            throw new InvalidCodeException(Resources.CodeHasBadCharacter);
        }

        public static bool IsValidCode(string code)
        {
            try
            {
                // Only InvalidCodeException counts as an invalid code; any other exception
                // propagates to the caller.
                new PrintableCode(code);
                return true;
            } 
            catch (InvalidCodeException)
            {
                return false;
            }
        }
    }
}
