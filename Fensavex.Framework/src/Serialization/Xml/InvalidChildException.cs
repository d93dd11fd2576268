/*
 * Exception type carrying no message or data beyond base Exception.
 */
using System;

namespace Fensavex.Framework.Serialization.Xml
{
    public class InvalidChildException : Exception
    {
        public InvalidChildException() : base() { }
    }
}
