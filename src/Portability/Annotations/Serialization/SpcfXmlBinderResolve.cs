using System;

namespace Intuit.Spc.Foundations.Portability.Annotations.Serialization
{
    /// <summary>
    /// Marks a property whose value is written as an identity that the caller's ISpcfResolver gives and resolves.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class SpcfXmlBinderResolve : Attribute
    {
    }
}
