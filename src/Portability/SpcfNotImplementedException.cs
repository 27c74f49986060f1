using System;

namespace Intuit.Spc.Foundations.Portability
{
    /// <summary>
    /// Raised where a call has no implementation.
    /// </summary>
    public class SpcfNotImplementedException : NotImplementedException
    {
        public SpcfNotImplementedException(string message)
            : base(message)
        {
        }
    }
}
