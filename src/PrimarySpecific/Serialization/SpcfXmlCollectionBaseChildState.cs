/*
 * Base state for XML elements that hold a sequence of deserialized items. Child element states
 * hand each finished item to AddArrayElementObject, and when the end tag arrives the subclass
 * reads ListOfObjects to fill the real container and assigns it through Property. The list starts
 * empty in the constructor and only grows, in document order.
 */
using Intuit.Spc.Foundations.Portability.Annotations.Serialization;
using Intuit.Spc.Foundations.Portability.Collections;
using Intuit.Spc.Foundations.Portability.Reflect;
using Intuit.Spc.Foundations.Primary.Xml;

namespace Intuit.Spc.Foundations.PrimarySpecific.Serialization
{
    public abstract class SpcfXmlCollectionBaseChildState : SpcfXmlNodeState
    {
        private SpcfArrayList<object> mListOfObjects;
        private SpcfProperty mProperty;

        public SpcfXmlCollectionBaseChildState(
            string name,
            object obj,
            SpcfXmlNodeState parent,
            ISpcfDeserializeContext context,
            SpcfProperty property,
            string parentUri,
            string parentQName,
            SpcfList<SpcfXmlAttribute> parentAttributes) :
            base(name, obj, parent, context, parentUri, parentQName, parentAttributes)
        {
            mProperty = property;
            // Each state gets its own list, so the items of one element never mix with another's.
            mListOfObjects = SpcfArrayList<object>.CreateInstance<object>();
        }

        public virtual void AddArrayElementObject(object o)
        {
            mListOfObjects.Add(o);
        }

        /// <summary>
        /// Gets the array resolve annotation, if no annotation is found will return null
        /// </summary>
        protected virtual SpcfXmlBinderResolve XmlBinderResolveAnnotation
        {
            get
            {
                // Reads mProperty, so this needs a property to have been supplied; it gives null
                // when the property has no SpcfXmlBinderResolve annotation.
                SpcfAnnotation annotation = mProperty.GetAnnotation(typeof(SpcfXmlBinderResolve));
                SpcfXmlBinderResolve binderResolveAnnotationInstance = null;
                if (annotation != null)
                    binderResolveAnnotationInstance = (SpcfXmlBinderResolve)annotation.EncapsulatedAnnotation;

                return binderResolveAnnotationInstance;
            }
        }
        protected virtual SpcfProperty Property
        {
            get
            {
                return mProperty;
            }
        }
        protected virtual SpcfArrayList<object> ListOfObjects
        {
            get
            {
                return mListOfObjects;
            }
        }
    }
}
