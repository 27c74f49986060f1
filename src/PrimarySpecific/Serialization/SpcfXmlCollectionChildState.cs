/*
 * Deserialization state for an XML element that represents either a collection-typed property or a
 * collection at the document root. The constructor reads the collection type and its single type
 * parameter from the element's URI. Each child element then gets a primitive or object element
 * state pushed onto the context, and those states append their results to the inherited list. At
 * the end tag the collection is created and filled, or resolved from an href. It is then either
 * set on the owning object's property or, for a root node, handed on in an SpcfXmlEndState.
 */
using Intuit.Spc.Foundations.Portability.Annotations.Serialization;
using Intuit.Spc.Foundations.Portability.Collections;
using Intuit.Spc.Foundations.Portability.Reflect;
using Intuit.Spc.Foundations.Primary.Serialization;
using Intuit.Spc.Foundations.Primary.Xml;

namespace Intuit.Spc.Foundations.PrimarySpecific.Serialization
{
    public class SpcfXmlCollectionChildState : SpcfXmlCollectionBaseChildState
    {

        internal SpcfClass mCollectionType;
        internal SpcfClass mTypeParameterType;
        private bool mRootNode;

        public SpcfXmlCollectionChildState(
            string name,
            object obj,
            SpcfXmlNodeState parent,
            ISpcfDeserializeContext context,
            SpcfProperty property,
            string parentUri,
            string parentQName,
            SpcfList<SpcfXmlAttribute> parentAttributes,
            bool rootNode) :
            base(name,
				 obj,
				 parent,
				 context,
				 property,
				 parentUri,
				 parentQName,
				 parentAttributes)
		{
			mRootNode = rootNode;
			// An element with a link href only refers to another object, so no types are read here
			// and HandleEnd resolves the href instead.
			if (!HasLinkHref())
			{
				SpcfArrayList<SpcfClass> parameters = SpcfArrayList<object>.CreateInstance<SpcfClass>();
				// GetTypeFromUri receives the parameters list and collects the URI's type
				// arguments into it; exactly one is required, so a list of strings passes while
				// two arguments are rejected.
				mCollectionType = GetTypeFromUri(parameters);

				if (parameters == null || parameters.Size != 1)
				{
					throw new SpcfXmlBinderException("Missing collection parameter type from uri: " + Uri);
				}
				else
				{
					mTypeParameterType = parameters.GetItem(0);
                }
            }
		}

		public override void HandleBegin(string uri, string name, string qName, SpcfList<SpcfXmlAttribute> attributes)
		{
            // Injected XML is resolved separately and never becomes a collection item.
            if(IsInjectedXml(attributes))
            {
                ResolveInjected(uri, name, qName, attributes);
                return;
            }

			SpcfClass typeToUse = mTypeParameterType;

			// The declared item type is replaced by the child's URI type when it is object or
			// abstract, or when the URI carries type info; if the URI gives null, the declared
			// type stays.
			if (mTypeParameterType.Equals(SpcfClass.CreateInstance(typeof(object))) || 
                mTypeParameterType.IsAbstract() || 
				HasUriTypeInfo())
			{
				SpcfClass newLocationInformedType = GetTypeFromUri(qName, uri);
				if (newLocationInformedType != null)
				{
					typeToUse = newLocationInformedType;
				}
			}

			SpcfXmlNodeState newChildState = null;

			SpcfXmlBinderResolve annotation = null;
			// Root collections skip the annotation lookup, which would read the owning property.
			if (!mRootNode)
			{
				annotation = XmlBinderResolveAnnotation;
			}
			bool isPrimitive = SpcfXmlBinderUtilities.IsPrimitive(typeToUse);
			if (isPrimitive)
			{
				newChildState = new SpcfXmlCollectionElementPrimitiveChildState(name, typeToUse, this, Context,
					uri, qName, attributes);
			}
			else
			{
				newChildState = new SpcfXmlCollectionElementObjectChildState(name, typeToUse, this, Context,
					uri, qName, attributes, annotation);
			}
			// The child is both recorded and made the current state, so the following XML events
			// go to it until it pops itself.
			AddChild(newChildState);
			Context.PushState(newChildState);
		}

        public override void HandleEnd(string uri, string name, string qName)
        {
            object addedObject = null;
            if (HasLinkHref())
            {
                addedObject = ResolveHref(qName);
            }
            else
            {
                // For types that implement IEnumerable, the item type is stored on the SpcfClass
                // before creation and copied onto the new instance afterwards; that cast requires
                // the instance to implement ISpcfParameterizedType.
                bool directlyIterable = SpcfXmlBinderUtilitiesNT.CollectionIsIterableByDirectImplementation(mCollectionType);
                if (directlyIterable)
                {
                    mCollectionType.SpcfTypeParameters = 
                        new SpcfClass[]{ mTypeParameterType };                    
                }

                // Create instance
                addedObject = SpcfXmlBinderUtilities.CreateObject(mCollectionType);
                if (directlyIterable)
                {
                    ((ISpcfParameterizedType)addedObject).TypeParams = mCollectionType.SpcfTypeParameters;
                }

                SpcfXmlBinderUtilitiesNT.AddItemsToCollection(addedObject, ListOfObjects, mTypeParameterType);
            }

            // Order matters here: a non-root collection is set on its owner and then popped, while
            // a root collection is popped and then replaced by an end state that carries the
            // result.
            if (!mRootNode)
            {
                Property.SetValue(Object, addedObject);
                Context.PopState();
            }
            else
            {
                Context.PopState();
                Context.PushState(new SpcfXmlEndState(Name, addedObject, Parent, Context, Uri, QName, Attributes));
            }
        }
    }
}
