/*
 * Base state for elements that deserialize into a single object instance, with support for shared
 * object identities. The constructor reads an xmlns:objRef or xmlns:idRef attribute. CreateObject
 * then resolves an identity through the context's object resolver, reuses or registers an object
 * under an objRef, or simply creates an instance of the class type, narrowed by URI type info
 * where allowed. The ExistingObject setter lets a caller supply the instance instead and still
 * honours objRef. ResolverIdentityFailed is cleared before each child state is appended and
 * checked in HandleEnd.
 */
using Intuit.Spc.Foundations.Portability.Annotations.Serialization;
using Intuit.Spc.Foundations.Portability.Reflect;
using Intuit.Spc.Foundations.Primary.Serialization;
using Intuit.Spc.Foundations.Primary.Xml;
using Intuit.Spc.Foundations.Portability.Collections;

namespace Intuit.Spc.Foundations.PrimarySpecific.Serialization
{
    public abstract class SpcfXmlObjectNodeState : SpcfXmlNodeState
    {
		private SpcfObjectResolver mResolver;
        private string mIdentityRef;
        private string mIdentityResolveRef;
        private string mResolverIdentityFailed;

        private SpcfClass mClassType;

        public SpcfXmlObjectNodeState(
            string name,
			object obj,
            SpcfClass classType,
			SpcfXmlNodeState parent,
			ISpcfDeserializeContext context,
			string parentUri,
			string parentQName,
            SpcfList<SpcfXmlAttribute> parentAttributes) :
            base(name, obj, parent, context, parentUri, parentQName, parentAttributes)
		{
			// Collection or map element, unset reference id.
			mIdentityRef = null;
			mIdentityResolveRef = null;

			mResolver = context.ObjectResolver;
            mClassType = classType;
			if (parentAttributes != null)
			{
				// Only the first objRef or idRef attribute found is used, because the loop stops
				// there.
				foreach (SpcfXmlAttribute attribute in parentAttributes)
				{
					if (attribute.Name.Equals("xmlns:objRef"))
					{
						// An objRef marks an object that may be shared: CreateObject makes and
						// registers it for the first element with a given id and reuses it for
						// later ones.
						mIdentityRef = attribute.Value;
						IdRef = mIdentityRef;
						mResolver = context.ObjectResolver;
						break;
					}
					else if (attribute.Name.Equals("xmlns:idRef"))
					{
						// An idRef is resolved through ResolveIdentity together with the class
						// type and the annotation; CreateObject never creates a new object for it.
						mIdentityResolveRef = attribute.Value;
						IdRef = mIdentityRef;
						mResolver = context.ObjectResolver;
						break;
					}
				}
			}
		}

		/// <summary>
		/// Overridable functionality that is called when the end tag is handled.
		/// </summary>
		protected virtual void HandleEnd()
		{
            string identityFailed = ResolverIdentityFailed;
            if (identityFailed != null)
			{
				// A failed identity lookup is only reported here, when the end tag arrives, with
				// the identity named in the message.
				throw new SpcfXmlBinderException("Resolve object failed for identity: " + identityFailed);
			}
		}

        protected override void AppendNewChildNodeState(string name, SpcfProperty property, string uri, string qName, SpcfList<SpcfXmlAttribute> attributes)
        {
            // Resets the failure marker to null before each child state is appended.
            ResolverIdentityFailed = null;
            base.AppendNewChildNodeState(name, property, uri, qName, attributes);
        }

        // ================= Helpers ================== //
		/// <summary>
		/// Used by deserialization states to create a new object from a class type.
		/// </summary>
		/// <param name="annotation">the resolve annotation.</param>
		public virtual void CreateObject(SpcfXmlBinderResolve annotation)
		{
			object objectToAddChildrenTo = null;
			// When the context provides no resolver, nothing is created and Object becomes null.
			if (mResolver != null)
			{
				// idRef takes precedence over objRef.
				if (mIdentityResolveRef != null)
				{
					objectToAddChildrenTo = mResolver.ResolveIdentity(mIdentityResolveRef, mClassType, annotation);
				}
				else if (mIdentityRef != null)
				{
					// The first element with an objRef creates and registers the object, and later
					// ones get the registered instance, so every element with the same id shares
					// one object.
					if (mResolver.IdentityHasObject(mIdentityRef))
					{
						objectToAddChildrenTo = mResolver.GetObjectFromIdentity(mIdentityRef, mClassType);
					}
					else
					{
						SpcfClass classTypeToUse = SetAndGetActualClassType();
						objectToAddChildrenTo = SpcfXmlBinderUtilities.CreateObject(classTypeToUse);
						mResolver.AddIdentity(mIdentityRef, objectToAddChildrenTo);
					}
				}
				else
				{
					SpcfClass classTypeToUse = SetAndGetActualClassType();
					objectToAddChildrenTo = SpcfXmlBinderUtilities.CreateObject(classTypeToUse);
				}
			}
			Object = objectToAddChildrenTo;
		}

		private SpcfClass SetAndGetActualClassType()
		{
			// An abstract declared type is replaced by the URI type when the URI carries one; the
			// narrowed type is stored back into mClassType, so later property lookups use it too.
			if (mClassType.IsAbstract())
			{
				if (HasUriTypeInfo())
				{
					mClassType = TypeFromUri;
				}
			}
			else if (SpcfClass.CreateInstance(GetType()).Equals(typeof(SpcfXmlObjectChildState)))
			{
				// If were still a base object node ('object' class'), and we have location information, use that.
				if (HasUriTypeInfo())
				{
					mClassType = TypeFromUri;
				}
			}
            return mClassType;
		}

		public virtual object ExistingObject
		{
			set
			{
				// With an objRef, an object already registered under that id replaces the supplied
				// value; otherwise the supplied value is registered, which keeps one instance per
				// id.
				if (mIdentityRef != null)
				{
					if (mResolver.IdentityHasObject(mIdentityRef))
					{
						value = mResolver.GetObjectFromIdentity(mIdentityRef, mClassType);
					}
					else
					{
						mResolver.AddIdentity(mIdentityRef, value);
					}
				}
				// Called only to narrow mClassType; its return value is not used here.
				SetAndGetActualClassType();
				Object = value;
			}
		}

        protected virtual SpcfClass ClassType
        {
            get
            {
                return mClassType;
            }
            set
            {
                mClassType = value;
            }
        }

        private string ResolverIdentityFailed
        {
            get
            {
                return mResolverIdentityFailed;
            }
            set
            {
                mResolverIdentityFailed = value;
            }
        }

    }
}
