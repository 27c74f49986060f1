/*
 * Reads a map whose child elements alternate key and value. The constructor takes the map class
 * and both type parameters from the element's URI. Each child gets a primitive or object element
 * state, chosen by the key or value type in turn. That state reports its value back through
 * MapPairObject, which builds the pairs. When the element closes, the map is created, filled with
 * the pairs and assigned to the property. For the root map, the state instead swaps itself on the
 * stack for an end state that holds the map.
 */
using Intuit.Spc.Foundations.Portability.Annotations.Serialization;
using Intuit.Spc.Foundations.Portability.Collections;
using Intuit.Spc.Foundations.Portability.Reflect;
using Intuit.Spc.Foundations.Primary.Xml;
using Intuit.Spc.Foundations.Primary.Serialization;
namespace Intuit.Spc.Foundations.PrimarySpecific.Serialization
{

	public class SpcfXmlMapChildState : SpcfXmlMapBaseChildState
	{
		private SpcfClass mMapType;

		private SpcfPair<object, object> mPair;

		/// <summary>
		/// False means the next child element is a key, and true means it is a value. MapPairObject
		/// flips it after each value.
		/// </summary>
		internal bool mProcessedKey = false;

		internal SpcfClass mKeyTypeParameterType = null;

		internal SpcfClass mValueTypeParameterType = null;

		/// <summary>
		/// True when the map is the document root rather than a property of some object.
		/// </summary>
		private bool mRootNode;

		public SpcfXmlMapChildState(string name, object obj, SpcfXmlNodeState parent,
            ISpcfDeserializeContext context,
            SpcfProperty property, string parentUri, string parentQName,
            SpcfList<SpcfXmlAttribute> parentAttributes, bool rootNode) :
            base(name, obj, parent, context, property, parentUri, parentQName,
            parentAttributes)
        {
            mRootNode = rootNode;
            if (!HasLinkHref())
            {
                SpcfArrayList<SpcfClass> list = SpcfArrayList<object>.CreateInstance<SpcfClass>();
                // The URI must name exactly two type parameters, the key type first and then the
                // value type. Any other count throws.
                mMapType = GetTypeFromUri(list);
                if (list == null || list.Size != 2)
                {
                    throw new SpcfXmlBinderException(
                        "Missing map parameter types from uri: " + this.Uri);
                }

                this.mKeyTypeParameterType = list.GetItem(0);
                this.mValueTypeParameterType = list.GetItem(1);
            }
		}

		public override void HandleBegin(string uri, string name, string qName,
            SpcfList<SpcfXmlAttribute> attributes)
        {
            if (IsInjectedXml(attributes)) {
                ResolveInjected(uri, name, qName, attributes);
                return;
            }

            SpcfClass elementType = null;
			// Every key starts a fresh pair, so each finished pair holds its own key and value.
			if (!mProcessedKey)
			{
				mPair = new SpcfPair<object, object>();
				elementType = this.mKeyTypeParameterType;
			}
			else
			{
				elementType = this.mValueTypeParameterType;
			}

			// See if the node defines the type in the URI.  If so, redefine the type.
			SpcfClass classType = elementType;
			SpcfClass definedUriType;
			// The type named in the URI replaces the declared key or value type when the declared
			// type is Object or abstract, or when the URI carries type information. If nothing
			// resolves, the declared type is kept.
			if (classType.Equals(SpcfClass.CreateInstance(typeof(System.Object))) ||
 	                classType.IsAbstract() || HasUriTypeInfo())
			{
 		        definedUriType = GetTypeFromUri(qName, uri);
                if (definedUriType != null)
                {
 		            classType = definedUriType;
		        }
            }

			SpcfXmlNodeState state = null;

			// The root map has no owning property, so it has no resolve annotation to pass down.
			SpcfXmlBinderResolve binderResolveAnnotationInstance = null;
			if (!mRootNode)
			{
				binderResolveAnnotationInstance = XmlBinderResolveAnnotation;
			}
			bool isPrimitive = SpcfXmlBinderUtilities.IsPrimitive(classType);
			if (isPrimitive)
			{
				state = new SpcfXmlCollectionElementPrimitiveChildState(name, classType,
					this, this.Context, uri, qName, attributes);
			}
			else
			{
				state = new SpcfXmlCollectionElementObjectChildState(name, classType,
					this, this.Context, uri, qName, attributes, binderResolveAnnotationInstance);
			}

			this.AddChild(state);
			this.Context.PushState(state);
		}

		public override void HandleEnd(string uri, string name, string qName)
        {
			object map = null;
            if (HasLinkHref())
            {
                map = ResolveHref(qName);
            }
            else
			{
				// The type parameters are attached before the map is created, so that the new map
				// and its TypeParams carry the key and value types.
				mMapType.SpcfTypeParameters = new SpcfClass[] {this.mKeyTypeParameterType,
					this.mValueTypeParameterType};
				map = SpcfXmlBinderUtilities.CreateObject(mMapType);
				((ISpcfParameterizedType)map).TypeParams = mMapType.SpcfTypeParameters;
				SpcfXmlBinderUtilitiesNT.AddItemsToMap(map, ListOfPairs,
						this.mKeyTypeParameterType,	this.mValueTypeParameterType);
			}
			// The map is assigned only after all pairs are added; the root map pops itself and
			// pushes an end state that carries the finished map up.
			if (!mRootNode)
			{
				Property.SetValue(Object, map);
				this.Context.PopState();
			}
			else
			{
				this.Context.PopState();
				this.Context.PushState(new SpcfXmlEndState(Name, map, Parent, Context, Uri, QName, Attributes));
			}
		}

		/// <summary>
		/// Child values must arrive in the order key, value, key, value. For example, elements k1,
		/// v1, k2, v2 make two pairs. A pair is stored only when its value arrives, so a trailing
		/// key with no value is never added.
		/// </summary>
		public virtual object MapPairObject
		{
			set
			{
				if (!mProcessedKey) {
					mPair.KeyItem = value;
					mProcessedKey = true;
				}
				else
				{
					mPair.ValueItem = value;
					mProcessedKey = false;
					AddMapElementObject(mPair);
				}
			}
		}
	}
}
