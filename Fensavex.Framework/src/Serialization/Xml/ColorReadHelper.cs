using System;

using Microsoft.Xna.Framework;


namespace Fensavex.Framework.Serialization.Xml {
    public class ColorReadHelper {
        /// <summary>
        /// Creates the color from string.
        /// String has a format: "R G B" (space-separated numbers, R - RED, G - GREEN, B - BLUE)
        /// </summary>
        /// <param name="stringColor">Color presented as a space-separated string (i.e 1 255 0). See the Color 
        /// constructor for details</param>
        /// <returns>Color instance</returns>
        public static Color CreateColorFromString(string stringColor) {
            // Splits on single spaces only, so a doubled space makes an empty token and the count
            // check fails. For example, "1 255 0" gives (1, 255, 0).
            string[] tokens = stringColor.Split(' ');

            if (tokens.Length != 3) {
                throw new ArgumentException();
            }

            // Convert.ToByte throws FormatException on a non-number and OverflowException outside
            // 0 to 255. It parses with the current culture.
            byte r = Convert.ToByte(tokens[0]);
            byte g = Convert.ToByte(tokens[1]);
            byte b = Convert.ToByte(tokens[2]);

            return new Color(r, g, b);
        }
    }
}
