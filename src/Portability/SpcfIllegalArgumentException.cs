using System;

namespace Intuit.Spc.Foundations.Portability
{
    /// <summary>
    /// Raised for an argument a call cannot take.
    /// </summary>
    public class SpcfIllegalArgumentException : ArgumentException
    {
        public SpcfIllegalArgumentException(string message)
            : base(message)
        {
        }
    }
}
