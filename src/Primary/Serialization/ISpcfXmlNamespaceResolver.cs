/*
 * Declares lookups between XML namespaces and SpcfClass types in both directions, with overloads
 * that also take generic parameter classes.
 */
using Intuit.Spc.Foundations.Portability.Collections;
using Intuit.Spc.Foundations.Portability.Reflect;

namespace Intuit.Spc.Foundations.Primary.Serialization
{
    public interface ISpcfXmlNamespaceResolver
    {
        SpcfClass Resolve(SpcfXmlNamespace xmlNamespace);

        /// <summary>
        /// Takes a list of the generic parameters available to the namespace lookup, while the
        /// class-to-namespace overload takes a fixed array.
        /// </summary>
        SpcfClass Resolve(
            SpcfXmlNamespace xmlNamespace,
            SpcfArrayList<SpcfClass> availableGenericParameters
            );

        SpcfXmlNamespace Resolve(SpcfClass classType);

        SpcfXmlNamespace Resolve(
            SpcfClass classType,
            SpcfClass[] genericParameters
            );
    }
}
