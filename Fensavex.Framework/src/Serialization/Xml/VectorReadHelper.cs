/*
 * Parses space-separated numbers into Vector2, Vector3 or Vector4. Each method requires exactly
 * its component count and converts each token with the invariant culture, so the decimal point is
 * always a dot whatever the system locale.
 */
using System;

using System.Xml;

using Microsoft.Xna.Framework;
using System.Globalization;

namespace Fensavex.Framework.Serialization.Xml
{
    public class VectorReadHelper
    {
        public static Vector2 CreateVector2FromString(string str)
        {
            // Splitting on single spaces turns doubled, leading or trailing spaces into empty
            // tokens: "1  2" gives three tokens and is rejected here.
            string[] tokens = str.Split(' ');

            if (tokens.Length != 2)
                throw new ArgumentException();

            // For example, "1.5 -2" gives (1.5, -2); a token that is not a number makes
            // Convert.ToSingle throw.
            return new Vector2(Convert.ToSingle(tokens[0], CultureInfo.InvariantCulture),
                               Convert.ToSingle(tokens[1], CultureInfo.InvariantCulture));
        }

        public static Vector3 CreateVector3FromString(string str)
        {
            // For example, "1 2 " also yields three tokens, passes the count check, and then fails
            // on converting the empty last token.
            string[] tokens = str.Split(' ');

            if (tokens.Length != 3)
                throw new ArgumentException();

            return new Vector3(Convert.ToSingle(tokens[0], CultureInfo.InvariantCulture),
                               Convert.ToSingle(tokens[1], CultureInfo.InvariantCulture),
                               Convert.ToSingle(tokens[2], CultureInfo.InvariantCulture));
        }

        public static Vector4 CreateVector4FromString(string str)
        {
            string[] tokens = str.Split(' ');

            if (tokens.Length != 4)
                throw new ArgumentException();

            return new Vector4(Convert.ToSingle(tokens[0], CultureInfo.InvariantCulture),
                               Convert.ToSingle(tokens[1], CultureInfo.InvariantCulture),
                               Convert.ToSingle(tokens[2], CultureInfo.InvariantCulture),
                               Convert.ToSingle(tokens[3], CultureInfo.InvariantCulture));
        }
    }
}
