using System;

namespace Intuit.Spc.Foundations.Primary.Xml
{
    /// <summary>
    /// Raised when a reader finds the XML malformed.
    /// </summary>
    public class SpcfInvalidXmlException : Exception
    {
        public SpcfInvalidXmlException(string message, Exception e)
            : base(message, e)
        {
        }
    }
}
