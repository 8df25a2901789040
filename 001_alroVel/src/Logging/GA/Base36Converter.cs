/*
 * Converts between int and base-36 text written with the digits 0-9 and upper-case A-Z, and a
 * leading '-' for negatives. For example, ToBase36(71) produces 71 % 36 = 35 → 'Z', then 71 / 36 =
 * 1 → '1', giving "1Z". FromBase36("1Z") reverses this as 35·1 + 1·36 = 71.
 */
namespace alroVel.Logging.GA
{
    public class Base36Converter
    {
        private const string BASE_36_CIPHERS = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ";
        public static string ToBase36(int value)
        {
            if (value < 0)
            {
                // A negative value is written as '-' followed by the digits of its magnitude. Its
                // last digit is split off first, as int.MinValue cannot be negated.
                return '-' + ToBase36(-(value / BASE_36_CIPHERS.Length)).TrimStart('0')
                    + BASE_36_CIPHERS[-(value % BASE_36_CIPHERS.Length)];
            }
            var targetBase = BASE_36_CIPHERS.Length;

            string result = string.Empty;

            // The do-while emits at least one digit, so 0 becomes "0" rather than an empty string.
            do
            {
                result = BASE_36_CIPHERS[value % BASE_36_CIPHERS.Length] + result;
                value /= targetBase;
            } while (value > 0);

            return result;
        }

        public static int FromBase36(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                // Null or empty input throws; an empty string is never read as 0.
                throw new System.ArgumentException("value", "value");
            }
            if (value.StartsWith("-"))
            {
                return -FromBase36(value.Substring(1));
            }

            var sourceBase = BASE_36_CIPHERS.Length;

            int multiplier = 1, result = 0;

            for (int i = value.Length - 1; i >= 0; i--)
            {
                char character = value[i];
                // Letters are mapped by their character code minus 55, so 'A' (65) becomes 10 and
                // 'Z' (90) becomes 35.
                var characterValue = char.IsNumber(character) ? int.Parse(character.ToString()) : System.Convert.ToInt32(character) - 55;
                result += multiplier * characterValue;
                multiplier *= sourceBase;
            }

            return result;
        }

        
    }
}
