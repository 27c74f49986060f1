using Intuit.Spc.Foundations.Portability.Annotations.Serialization;
using Intuit.Spc.Foundations.Portability.Collections;
using Intuit.Spc.Foundations.Portability.Reflect;
using Intuit.Spc.Foundations.Primary.Xml;

namespace Intuit.Spc.Foundations.PrimarySpecific.Serialization
{
    public abstract class SpcfXmlCollectionBaseChildState : SpcfXmlNodeState
    {
        private SpcfArrayList<object> mListOfObjects;
        private SpcfProperty mPropertyType;

        public SpcfXmlCollectionBaseChildState(
            string name,
            object obj,
            SpcfXmlNodeState parent,
            ISpcfDeserializeContext context,
            SpcfProperty propertyType,
            string parentUri,
            string parentQName,
            SpcfList<SpcfXmlAttribute> parentAttributes) :
            base(name, obj, parent, context, parentUri, parentQName, parentAttributes)
        {
            mPropertyType = propertyType;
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
                SpcfAnnotation theAnnot = mPropertyType.GetAnnotation(typeof(SpcfXmlBinderResolve));
                SpcfXmlBinderResolve a = null;
                if (theAnnot != null)
                    a = (SpcfXmlBinderResolve)theAnnot.EncapsulatedAnnotation;

                return a;
            }
        }
        protected virtual SpcfProperty Property
        {
            get
            {
                return mPropertyType;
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
