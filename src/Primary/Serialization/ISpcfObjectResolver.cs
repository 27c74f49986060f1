/*
 * Declares a contract that writes an object's identity into caller-supplied builders, resolves
 * identity strings back to objects, and adds, tests and looks up objects by identity string.
 */
using Intuit.Spc.Foundations.Portability;
using Intuit.Spc.Foundations.Portability.Reflect;

namespace Intuit.Spc.Foundations.Primary.Serialization
{
    public interface ISpcfObjectResolver
    {
        /// <summary>
        /// Reports its outcome as a bool and writes text into the two builders passed in, instead
        /// of returning the identity string as ISpcfResolver does.
        /// </summary>
        bool GetObjectIdentity(
            SpcfStringBuilder identity,
            SpcfStringBuilder attribute, 
            object o,
            SpcfClass type,
            Portability.Annotations.Serialization.SpcfXmlBinderResolve annotation
            );

        object ResolveIdentity(
            string identity,
            SpcfClass type,
            Portability.Annotations.Serialization.SpcfXmlBinderResolve annotation
            );

        bool IdentityHasObject(string identity);

        void AddIdentity(string identity, object idObject);

        object GetObjectFromIdentity(string identity, SpcfClass type);
    }
}
