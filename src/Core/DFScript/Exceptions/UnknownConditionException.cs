/*
 * Raised by ConditionInfo.fillUnspecifiedFields when a condition's type name resolves to no type;
 * provides the three standard Exception constructors.
 */
using System;
using JALNERO.Core.DFScript;

namespace JALNERO.Core.DFScript.Exceptions
{
    public class UnknownConditionException : Exception
    {
        public UnknownConditionException() { }
        public UnknownConditionException(string message) : base(message) { }
        public UnknownConditionException(string message, Exception innerException) : base(message, innerException) { }
    }
}
