using System;

namespace Intuit.Spc.Foundations.Portability.Annotations.Serialization
{
    /// <summary>
    /// Marks a property that the binder does not write.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class SpcfXmlBinderExcludeElement : Attribute
    {
    }
}
