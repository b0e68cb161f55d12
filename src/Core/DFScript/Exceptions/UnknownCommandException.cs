/*
 * Raised by CommandInfo when a command's formatted type name resolves to no type; provides the
 * three standard Exception constructors.
 */
using System;
using JALNERO.Core.DFScript;

namespace JALNERO.Core.DFScript.Exceptions
{
    public class UnknownCommandException : Exception
    {
        public UnknownCommandException() { }
        public UnknownCommandException(string message) : base(message) { }
        public UnknownCommandException(string message, Exception innerException) : base(message, innerException) { }
    }
}
