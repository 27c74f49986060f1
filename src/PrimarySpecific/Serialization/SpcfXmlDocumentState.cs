/*
 * Root state of XML deserialization. It pushes itself onto the context's stack when it is built,
 * and it creates the root object unless the element points elsewhere through an href link. Each
 * child element is sent either to injected-data capture or to a new state for the property it
 * names. When the document closes, the state replaces itself on the stack with an SpcfXmlEndState.
 * That end state carries the finished root object, or the object the href resolves to.
 */
using System;
using Intuit.Spc.Foundations.Portability.Collections;
using Intuit.Spc.Foundations.Portability.Reflect;
using Intuit.Spc.Foundations.Primary.Xml;
using Intuit.Spc.Foundations.Primary.Serialization;



namespace Intuit.Spc.Foundations.PrimarySpecific.Serialization
{
	public class SpcfXmlDocumentState : SpcfXmlObjectNodeState
	{
		public SpcfXmlDocumentState(string name, object obj, SpcfXmlNodeState parent, SpcfClass classType, ISpcfDeserializeContext context,
            string parentUri, string parentQName,
            SpcfList<SpcfXmlAttribute> parentAttributes) :
            base(name, obj, classType, parent, context, parentUri, parentQName, parentAttributes)
        {
            // The constructor pushes the state itself, so whoever builds the state must not push
            // it a second time.
            context.PushState(this);
            if (!HasLinkHref())
            {
                // No resolve annotation applies at the root, so null is passed.
                CreateObject(null);
            }
        }
		
		public override void HandleBegin(string uri, string name, string qName,
            SpcfList<SpcfXmlAttribute> attributes) 
        {
            if (IsInjectedXml(attributes)) {
                ResolveInjected(uri, name, qName, attributes);
            }
            else {
                // A child element is matched to a property of the root class by its local name.
                SpcfProperty prop = GetProperty(ClassType, name);
                AppendNewChildNodeState(name, prop, uri, qName, attributes);
            }
        }

		public override void HandleEnd(string uri, string name, string qName)
		{
            base.HandleEnd();
              object retrObj = null;
            if (HasLinkHref())
            {
                retrObj = ResolveHref(qName);
            }
            else
            {
                retrObj = this.Object;
            }
			// Popping first makes the end state take this state's place instead of sitting on top
			// of it.
			this.Context.PopState();
			this.Context.PushState(new SpcfXmlEndState(this.Name, retrObj, this.Parent, 
                this.Context, this.Uri, this.QName, this.Attributes));
		}

		public override void HandleContent(string content)
		{
			object retrievedObject = this.Object;
			// Text directly under the root is accepted only when a root object exists and its
			// runtime type is primitive. The object is then replaced by the converted text. The
			// conversion uses the current value's type, not ClassType.
			if (retrievedObject == null)
			{
				throw new SpcfXmlBinderException("Failed to set value at root node: " + content);
			}
			else
			{
				SpcfClass retrievedClassType = SpcfClass.CreateInstance(retrievedObject);
				if (SpcfXmlBinderUtilities.IsPrimitiveType(retrievedClassType))
				{
					this.Object = SpcfXmlConvert.ConvertStringTo(retrievedClassType, content);
				}
				else
				{
					throw new SpcfXmlBinderException(
                        "Failed to set value for non-primitive type at root node: " + content);
				}
			}
		}
	}
}
