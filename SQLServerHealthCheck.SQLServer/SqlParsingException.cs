/*
 * An ApplicationException subclass whose three constructors pass an optional message and inner
 * exception to the base.
 */
using System;

namespace SQLServerHealthCheck.SQLServer
{
    public class SqlParsingException : ApplicationException
    {
        public SqlParsingException() { }
        public SqlParsingException(string message) : base(message) { }
        public SqlParsingException(string message, Exception inner) : base(message, inner) { }
    }
}
