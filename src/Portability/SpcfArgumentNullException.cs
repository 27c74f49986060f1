using System;

namespace Intuit.Spc.Foundations.Portability
{
    /// <summary>
    /// Raised for a null argument; names the parameter.
    /// </summary>
    public class SpcfArgumentNullException : ArgumentNullException
    {
        public SpcfArgumentNullException(string paramName)
            : base(paramName)
        {
        }
    }
}
