using System;

namespace Intuit.Spc.Foundations.Portability
{
    /// <summary>
    /// Raised when a factory could not be set up.
    /// </summary>
    public class SpcfInvalidFactoryStateException : InvalidOperationException
    {
        public SpcfInvalidFactoryStateException(Exception e)
            : base(e.Message, e)
        {
        }
    }
}
