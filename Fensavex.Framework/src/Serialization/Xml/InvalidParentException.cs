/*
 * Exception type with no message, fields or data of its own.
 */
using System;

namespace Fensavex.Framework.Serialization.Xml
{
    public class InvalidParentException : Exception
    {
        public InvalidParentException() : base() { }
    }
}
