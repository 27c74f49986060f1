/*
 * Declares a two-way mapping between an object and a string identity; each direction takes the
 * object's SpcfClass and an SpcfXmlBinderResolve annotation.
 */
using Intuit.Spc.Foundations.Portability.Reflect;

namespace Intuit.Spc.Foundations.Primary.Serialization
{
    public interface ISpcfResolver
    {
        string GetObjectIdentity(
            object o,
            SpcfClass type,
            Portability.Annotations.Serialization.SpcfXmlBinderResolve annotation
            );

        object ResolveIdentity(
            string identity, 
            SpcfClass type,
            Portability.Annotations.Serialization.SpcfXmlBinderResolve annotation
            );
    }
}
