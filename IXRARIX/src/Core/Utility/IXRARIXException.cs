/*
 * The program's own exception type, carrying only a message.
 */
using System;

namespace IXRARIX.Core.Utility
{
    public class IXRARIXException : Exception
    {
        public IXRARIXException(string message) : base(message)
        {
        }
    }
}
