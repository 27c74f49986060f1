/*
 * State for one object-typed element inside a collection, map or tagged list. Unless the element
 * is an href link, the constructor creates or resolves the element object. Nested elements become
 * property states on that object. At the end tag the finished object, or the object the href
 * resolves to, goes to the parent by a path chosen from the parent's exact type, and then this
 * state pops itself.
 */
using Intuit.Spc.Foundations.Portability.Annotations.Serialization;
using Intuit.Spc.Foundations.Portability.Reflect;
using Intuit.Spc.Foundations.Primary.Xml;
using Intuit.Spc.Foundations.Portability.Collections;

namespace Intuit.Spc.Foundations.PrimarySpecific.Serialization
{
    public class SpcfXmlCollectionElementObjectChildState : SpcfXmlObjectNodeState
    {

        public SpcfXmlCollectionElementObjectChildState(
            string name,
			SpcfClass elementType,
			SpcfXmlNodeState parent,
			ISpcfDeserializeContext context,
			string parentUri,
			string parentQName,
            SpcfList<SpcfXmlAttribute> parentAttributes,
            SpcfXmlBinderResolve annotation) :
		    base(name, null, elementType, parent, context, parentUri, parentQName, parentAttributes)
		{
			if (!HasLinkHref())
			{
				CreateObject(annotation);
			}
		}

        public override void HandleBegin(string uri, string name, string qName, SpcfList<SpcfXmlAttribute> attributes)
        {
            if (IsInjectedXml(attributes))
            {
                ResolveInjected(uri, name, qName, attributes);
                return;
            }
            // Child elements are matched against properties of ClassType, which the URI type info
            // may already have narrowed.
            SpcfProperty property = GetProperty(ClassType, name);
            AppendNewChildNodeState(name, property, uri, qName, attributes);
        }
        
        public override void HandleEnd(string uri, string name, string qName)
        {
            // Throws first if an identity lookup recorded a failure.
            HandleEnd();
            object endedObject = null;
            if (HasLinkHref())
            {
                endedObject = ResolveHref(qName);
            }
            else
            {
                endedObject = Object;
            }
            SpcfXmlNodeState parentNode = Parent;
            // These are exact type comparisons, so a subclass of the map or tagged list state
            // falls through to the last branch, whose cast requires an
            // SpcfXmlCollectionBaseChildState.
            if (parentNode.GetType().Equals(typeof(SpcfXmlMapChildState)))
            {
                ((SpcfXmlMapChildState)parentNode).MapPairObject = endedObject;
            }
            else if (parentNode.GetType().Equals(typeof(SpcfXmlTaggedListChildState)))
            {
                ((SpcfXmlTaggedListChildState)parentNode).TaggedListObject = endedObject;
            }
            else
            {
                ((SpcfXmlCollectionBaseChildState)parentNode).AddArrayElementObject(endedObject);
            }
            Context.PopState();
        }
    }
}
