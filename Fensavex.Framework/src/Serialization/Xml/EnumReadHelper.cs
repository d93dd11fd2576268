/*
 * Turns a token of the form TypeName.Member into the value of that enum member. It splits the
 * token at the last dot, resolves the type name through TypeHelper.GetPrivateType, and reads the
 * static field of that name. A malformed token or an unknown member throws ArgumentException.
 */
using System;

using System.Xml;
using System.Reflection;

using Fensavex.Framework.Core;

namespace Fensavex.Framework.Serialization.Xml
{
    public class EnumReadHelper
    {
        #region Static member functions

        public static object GetEnumMemberValue(string str)
        {
            // The enum token is devided in two parts with '.'
            // First is the type name
            // Second is the value name
            string typeStr = null;
            string memberStr = null;

            if (!ParseEnum(str, out typeStr, out memberStr))
                throw new ArgumentException();

            // Get the enum type
            Type type = TypeHelper.GetPrivateType(typeStr, true);

            // Enum members are public static fields, which GetField finds by name.
            FieldInfo memberInfo = type.GetField(memberStr);

            if (memberInfo == null)
                throw new ArgumentException();

            return memberInfo.GetValue(null);
        }

        private static bool ParseEnum(string str, out string typeName, out string memberName)
        {
            // Splitting at the last dot keeps namespace dots in the type name: Game.Colors.Red
            // gives type Game.Colors and member Red.
            int lastDot = str.LastIndexOf('.');

            // No dot (-1) or a leading dot (0) leaves no type name.
            if (lastDot <= 0)
                throw new ArgumentException();

            typeName = str.Substring(0, lastDot);
            memberName = str.Substring(lastDot + 1, str.Length - lastDot - 1);

            // A trailing dot leaves an empty member name, and the caller turns the false result
            // into an ArgumentException.
            return (typeName.Length > 0 && memberName.Length > 0);
        }
        #endregion
    }
}
