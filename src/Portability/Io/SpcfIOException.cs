using System;
using System.IO;

namespace Intuit.Spc.Foundations.Portability.Io
{
    /// <summary>
    /// Raised when a source cannot be read or a target cannot be written.
    /// </summary>
    public class SpcfIOException : IOException
    {
        public SpcfIOException(string message, Exception e)
            : base(message, e)
        {
        }
    }
}
