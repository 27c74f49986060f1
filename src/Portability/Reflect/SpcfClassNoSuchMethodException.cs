using System;

namespace Intuit.Spc.Foundations.Portability.Reflect
{
    /// <summary>
    /// Raised when a class has no member of the name and types asked for.
    /// </summary>
    public class SpcfClassNoSuchMethodException : MissingMemberException
    {
        public SpcfClassNoSuchMethodException(string message)
            : base(message)
        {
        }
    }
}
