/*
 * Base for states that read a map-valued property. It keeps the owning property and the key/value
 * pairs collected from child elements in arrival order. Subclasses pair up the child values and
 * turn the list into the map object.
 */
using Intuit.Spc.Foundations.Portability.Annotations.Serialization;
using Intuit.Spc.Foundations.Portability.Collections;
using Intuit.Spc.Foundations.Portability.Reflect;
using Intuit.Spc.Foundations.Primary.Xml;
using Intuit.Spc.Foundations.Primary.Serialization;
namespace Intuit.Spc.Foundations.PrimarySpecific.Serialization
{
	public class SpcfXmlMapBaseChildState : SpcfXmlNodeState
	{
		/// <summary>
		/// Pairs are appended as they complete, and no duplicate-key check is made here.
		/// </summary>
		private SpcfArrayList<SpcfPair<object, object>> mListOfPairs;
        private SpcfProperty mProperty;

		public SpcfXmlMapBaseChildState(string name, object obj, SpcfXmlNodeState parent,
            ISpcfDeserializeContext context,
            SpcfProperty property, string parentUri, string parentQName,
            SpcfList<SpcfXmlAttribute> parentAttributes) :
            base(name, obj, parent, context, parentUri, parentQName, parentAttributes)
        {
            mProperty = property;
			// The list starts empty, so a map element with no children yields no pairs.
			mListOfPairs = SpcfArrayList<object>.CreateInstance<SpcfPair<object, object>>();
		}

		public virtual void AddMapElementObject(SpcfPair<object, object> pair)
		{
			mListOfPairs.Add(pair);
		}

        /// <summary>
        /// Returns the property's SpcfXmlBinderResolve annotation, or null when the property has
        /// none. The map state passes it to object-valued keys and values.
        /// </summary>
        protected virtual SpcfXmlBinderResolve XmlBinderResolveAnnotation
        {
            get {
                SpcfAnnotation annotation = mProperty.GetAnnotation(typeof(SpcfXmlBinderResolve));
                SpcfXmlBinderResolve binderResolveAnnotationInstance = null;
                if(annotation != null) {
                    binderResolveAnnotationInstance = (SpcfXmlBinderResolve)annotation.EncapsulatedAnnotation;
                }
                return binderResolveAnnotationInstance;
            }
        }
        protected virtual SpcfProperty Property
        {
            get {
                return mProperty;
            }
        }
        protected virtual SpcfArrayList<SpcfPair<object,object>> ListOfPairs
        {
            get {
                return mListOfPairs;
            }
        }
	}
}
