/*
 * Holds the result of a finished root element and adds no behavior of its own. A completed
 * document or root map state pushes it in its own place, so the finished object stays reachable on
 * the context's stack.
 */
using Intuit.Spc.Foundations.Portability.Collections;
using Intuit.Spc.Foundations.Portability.Reflect;
using Intuit.Spc.Foundations.Primary.Serialization;
using Intuit.Spc.Foundations.Primary.Xml;

namespace Intuit.Spc.Foundations.PrimarySpecific.Serialization
{
	public class SpcfXmlEndState : SpcfXmlNodeState
	{
		public SpcfXmlEndState(string name, object obj, SpcfXmlNodeState parent,
            ISpcfDeserializeContext context, string parentUri, string parentQName,
            SpcfList<SpcfXmlAttribute> parentAttributes) :
            base(name, obj, parent, context, parentUri, parentQName,
            parentAttributes)
        {
		}
	}
}
