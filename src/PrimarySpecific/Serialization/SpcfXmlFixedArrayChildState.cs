/*
 * Builds the value of a fixed-size array property. Each child element gets a primitive or object
 * element state, and that state adds its value to the inherited ListOfObjects. The final length is
 * known only when the element closes. Then the collected values are copied in arrival order into a
 * new array of the element type, and the array is assigned to the property.
 */
using Intuit.Spc.Foundations.Portability.Collections;
using Intuit.Spc.Foundations.Portability.Reflect;
using Intuit.Spc.Foundations.Portability.Annotations.Serialization;
using Intuit.Spc.Foundations.Primary.Xml;
using Intuit.Spc.Foundations.Primary.Serialization;

namespace Intuit.Spc.Foundations.PrimarySpecific.Serialization
{
	public class SpcfXmlFixedArrayChildState : SpcfXmlCollectionBaseChildState
	{
		public SpcfXmlFixedArrayChildState(string name, object obj,
																	 SpcfXmlNodeState parent,
                                           ISpcfDeserializeContext context,
                                           SpcfProperty property,
                                           string parentUri, string parentQName,
                                           SpcfList<SpcfXmlAttribute> parentAttributes) :
            base(name, obj, parent, context, property,
            parentUri, parentQName, parentAttributes)
        {
		}

		public override void HandleBegin(string uri, string name, string qName,
            SpcfList<SpcfXmlAttribute> attributes)
		{
            // Unmapped markup is diverted to injected-data capture, and no array element is
            // created for it.
            if (IsInjectedXml(attributes)) {
                ResolveInjected(uri, name, qName, attributes);
                return;
            }

			SpcfXmlNodeState state = null;

			// The element type comes from the property's declared array type, so all elements of
			// one array are converted to the same type.
			SpcfClass arrayElementType =
                SpcfXmlBinderUtilitiesNT.GetArrayElementType(this.Property.PropertyType);
			if (SpcfXmlBinderUtilities.IsPrimitive(arrayElementType))
			{
				state = new SpcfXmlCollectionElementPrimitiveChildState(name, arrayElementType,
					this, this.Context, uri, qName, attributes);
			}
			else
			{
				// The property's resolve annotation is passed to object elements only. Primitive
				// elements are converted directly from their text.
				SpcfXmlBinderResolve binderResolveAnnotationInstance = XmlBinderResolveAnnotation;
				state = new SpcfXmlCollectionElementObjectChildState(name, arrayElementType,
					this, this.Context, uri, qName, attributes, binderResolveAnnotationInstance);
			}

			// The child is registered and then pushed, so it receives the following events until
			// its own HandleEnd pops it.
			this.AddChild(state);
			this.Context.PushState(state);
		}

		public override void HandleEnd(string uri, string name, string qName)
        {
			object array = null;
            if (HasLinkHref())
            {
                array = ResolveHref(qName);
            }
            else
            {
                // The array length equals the number of collected elements. For example, three
                // child elements give an array of length 3, filled at indices 0, 1 and 2 in the
                // order they arrived. No elements give an array of length 0.
                int size = this.ListOfObjects.Size;

                SpcfClass arrayElementType =
                    SpcfXmlBinderUtilitiesNT.GetArrayElementType(this.Property.PropertyType);
                array = SpcfXmlBinderUtilitiesNT.CreateFixedArray(arrayElementType, size);

                int counter = 0;

                foreach (object elementObj in this.ListOfObjects)
                {
                    SpcfXmlBinderUtilitiesNT.SetFixedArrayElementAt(array, counter++, elementObj);
                }
            }

			// The array, or the object the href resolves to, is set on the owning object given at
			// construction. The state then pops itself.
			this.Property.SetValue(Object, array);
			this.Context.PopState();
		}
	}
}
