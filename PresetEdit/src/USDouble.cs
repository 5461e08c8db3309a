/*
 * Converts between doubles and strings that use '.' as the decimal point whatever the current
 * culture is. Parse reads an optional sign, then integer digits, then an optional fraction, and
 * stops at the first other character, while Format writes fixed-point text that Parse can read
 * back.
 */
using System;

namespace PresetEdit
{
    class USDouble
    {
        public static double Parse(string str)
        {
            int i = 0;
            double sign=1, v = 0;

            //  deal with sign
            if (str[i] == '+')
                ++i;
            else if (str[i] == '-')
            {
                sign = -1;
                ++i;
            }

            while (i < str.Length && Char.IsDigit(str[i]))
            {
                v *= 10.0;
                v += (str[i] - '0');
                ++i;
            }
            if (i >= str.Length) return v * sign;

            //  post decimal
            if (str[i] == '.')
            {
                double d = 1.0;
                ++i;
                if (i >= str.Length) return v * sign;
                while (Char.IsDigit(str[i]))
                {
                    v *= 10.0;
                    v += (str[i] - '0');
                    d *= 10;
                    ++i;
                    if (i >= str.Length) break;
                }
                v /= d;
            }
            return v * sign;
        }

        public static string Format(double d)
        {
            // Fixed-point, as Parse reads no exponent. The current culture may write a comma as the
            // decimal separator.
            string str = String.Format("{0:0.###############}",d);
            str = str.Replace(',', '.');
            return str;
        }
    }
}
