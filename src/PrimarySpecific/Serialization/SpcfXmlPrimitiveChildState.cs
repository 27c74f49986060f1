/*
 * Handles one XML element whose text holds a single property value. Its text is converted to the
 * property's type and set on the target object, and the element's end pops this state from the
 * context, so control returns to whichever state the context holds next.
 */
using System;
using Intuit.Spc.Foundations.Primary.Xml;
using Intuit.Spc.Foundations.Primary.Serialization;
using Intuit.Spc.Foundations.Portability.Reflect;

namespace Intuit.Spc.Foundations.PrimarySpecific.Serialization
{	
	public class SpcfXmlPrimitiveChildState : SpcfXmlNodeState
	{
		private SpcfProperty mProperty;
		public SpcfXmlPrimitiveChildState(string name, object obj, SpcfXmlNodeState parent, ISpcfDeserializeContext context, 
			SpcfProperty property, string parentUri, string parentQName, 
			Intuit.Spc.Foundations.Portability.Collections.SpcfList<SpcfXmlAttribute> parentAttributes)
			: base(name, obj, parent, context, parentUri, parentQName, parentAttributes)
		{
			mProperty = property;
        }

        public override void HandleContent(string content)
        {
			try
			{
				// Conversion and assignment both sit inside the try, so a parse failure or a
				// setter failure is wrapped the same way.
				this.mProperty.SetValue(this.Object, SpcfXmlConvert.ConvertStringTo(this.mProperty.PropertyType, content));
			}
			catch(Exception e)
			{
				// The message carries the element name, raw text, target type and the object's
				// class name, and the original error stays as the inner exception.
				throw new SpcfXmlBinderException("Failed to set: " + this.Name + " value: " + content + " type: " + this.mProperty.PropertyType.FullName + " object: " + SpcfClass.CreateInstance(this.Object).FullName, e);
			}
        }

        public override void HandleEnd(string uri, string name, string qName)
        {
            this.Context.PopState();
        }
	}
}
