/*
 * Turns the text of one collection element into a primitive value and hands it to the state that
 * contains the element. A map, tagged-list, array or list state creates this state and pushes it
 * onto the context's stack. The element's text then arrives through HandleContent, and HandleEnd
 * pops the state so that the parent gets the following events again.
 */
using Intuit.Spc.Foundations.Portability.Collections;
using Intuit.Spc.Foundations.Portability.Reflect;
using Intuit.Spc.Foundations.Primary.Xml;
using Intuit.Spc.Foundations.Primary.Serialization;
namespace Intuit.Spc.Foundations.PrimarySpecific.Serialization
{
	public class SpcfXmlCollectionElementPrimitiveChildState : SpcfXmlNodeState
	{
		private SpcfClass mElementType;

		public SpcfXmlCollectionElementPrimitiveChildState(string name,
            SpcfClass elementType, SpcfXmlNodeState parent, ISpcfDeserializeContext context,
            string parentUri, string parentQName, SpcfList<SpcfXmlAttribute> parentAttributes) : 
            base(name, null, parent, context, parentUri, parentQName, parentAttributes)
        {
            this.mElementType = elementType;
        }

        public override void HandleContent(string content)
        {
           // The element type fixed by the parent decides the conversion. A map state passes the
           // key or value type here, and an array state passes the array element type.
           object elemObj = SpcfXmlConvert.ConvertStringTo(mElementType, content);

           SpcfXmlNodeState parent = Parent;
           // The check compares exact runtime types, not an is-check. A subclass of either state
           // falls through to the last branch. Any parent that is not a
           // SpcfXmlCollectionBaseChildState makes that cast throw InvalidCastException.
           if(parent.GetType().Equals(typeof(SpcfXmlMapChildState))) {
               ((SpcfXmlMapChildState) parent).MapPairObject = elemObj;
           }
           else if(parent.GetType().Equals(typeof(SpcfXmlTaggedListChildState))) {
               ((SpcfXmlTaggedListChildState) parent).TaggedListObject = elemObj;
           }
           else {
               ((SpcfXmlCollectionBaseChildState) parent).AddArrayElementObject(elemObj);
           }
        }

        public override void HandleEnd(string uri, string name, string qName)
        {
            Context.PopState();
        }
    }
}
