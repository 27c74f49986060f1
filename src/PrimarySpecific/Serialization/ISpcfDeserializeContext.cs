/*
 * Declares the shared context of a deserialization pass: node states that are pushed and popped,
 * with State giving the current one, plus the resolvers and data injector used alongside them.
 */
using Intuit.Spc.Foundations.Portability.Reflect;
using Intuit.Spc.Foundations.Primary.Serialization;

namespace Intuit.Spc.Foundations.PrimarySpecific.Serialization
{
    public interface ISpcfDeserializeContext
    {
        void PushState(SpcfXmlNodeState state);

        SpcfXmlNodeState PopState();

        SpcfXmlNodeState State { get; }

        ISpcfXmlNamespaceResolver NamespaceResolver { get; }

        /// <summary>
        /// Typed as the concrete SpcfObjectResolver, not the ISpcfObjectResolver interface.
        /// </summary>
        SpcfObjectResolver ObjectResolver { get; }

        ISpcfLinkResolver LinkResolver { get; }

        ISpcfObjectIdentityResolver ObjectIdentityResolver { get; }

        ISpcfXmlBinderDataInjector DataInjector { get; }
    }
}
