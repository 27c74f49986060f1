/*
 * Tracks object identities so that shared objects are written once and then referenced. During
 * serialization a first pass gives every object an id, either from the object identity resolver or
 * a random one. Objects met again in that pass are recorded in mUsedObjectIdentitiesTable. Setting
 * FirstPassCompleted empties the id table, so in the second pass only those recorded objects get
 * an id. When a client resolver and an annotation are both present, the client can supply external
 * ids, which are written as idRef. During deserialization ids are looked up in the table first,
 * then through the client, and GetObjectFromIdentity creates and caches instances.
 */
using System;
using Intuit.Spc.Foundations.Primary.Serialization;
using Intuit.Spc.Foundations.Portability;
using Intuit.Spc.Foundations.Portability.Annotations.Serialization;
using Intuit.Spc.Foundations.Portability.Collections;
using Intuit.Spc.Foundations.Portability.Reflect;

namespace Intuit.Spc.Foundations.PrimarySpecific.Serialization
{
	/// <summary>
	///  Object resolver 
	/// </summary>
	public class SpcfObjectResolver : ISpcfObjectResolver
	{

	  /// <summary>
	  /// Object Identity Resolver
	  /// </summary>
	  private ISpcfObjectIdentityResolver mObjectIdResolver;

	  /// <summary>
	  /// Identity Resolver delegate
	  /// </summary>
	  private ISpcfResolver mClientResolver;

	  /// <summary>
	  /// Set once the first pass is complete: only objects it met more than once then get an identity
	  /// </summary>
	  private bool mIgnoreUnusedObjectIdentities;

	  /// <summary>
	  /// mObjectIdentityTable
	  /// </summary>
	  private SpcfHashMap<String, object> mObjectIdentityTable = SpcfHashMap<Object, object>.CreateInstance<string, Object>();

	  /// <summary>
	  /// mUsedObjectIdentitiesTable
	  /// </summary>
	  private SpcfHashMap<object, string> mUsedObjectIdentitiesTable = SpcfHashMap<Object, object>.CreateInstance<Object, string>();

	  public SpcfObjectResolver()
	  {
		// mObjectIdResolver also starts null until ObjectIdentityResolver is set, which makes the
		// first pass fall back to random ids.
		mClientResolver = null;
	  }

	  /// <summary>
	  /// Retrieves an object identity from the specified instance
	  /// </summary>
	  /// <param name="identity"> builder to contain encoded identity </param>
	  /// <param name="attribute"> builder to contain related xml attribute </param>
	  /// <param name="o"> target object instance </param>
	  /// <param name="type"> class type of target object </param>
	  /// <param name="annotation"> annotation to determine how to resolve identity </param>
	  /// <returns> true if no more subsequent serialization is needed, false otherwise </returns>
	  public virtual bool GetObjectIdentity(SpcfStringBuilder identity, SpcfStringBuilder attribute, object o, SpcfClass type, SpcfXmlBinderResolve annotation)
	  {

		// look in our database first
		String foundId;
		// Even when ContainsValue succeeds, the id is found by a linear scan that compares by
		// reference.
		bool foundObj = mObjectIdentityTable.ContainsValue(o);
		if (foundObj)
		{
		  ISpcfIterator<SpcfPair<string, object>> iterator = mObjectIdentityTable.Iterator;
		  while (iterator.HasNext())
		  {
			SpcfPair<string, object> currPair = iterator.Next();
			if (o == currPair.ValueItem)
			{
			  // Records a repeat sighting, so that the second pass gives this object the same id
			  // again.
			  mUsedObjectIdentitiesTable.Add(currPair.ValueItem, currPair.KeyItem);
			  foundId = currPair.KeyItem;
			  attribute.Append("xmlns:objRef");
			  identity.Append(foundId);
			  // Returning true tells the caller that only the reference needs writing and the
			  // object is not serialized again.
			  return true;
			}
		  }
		}

		// Look in client next
		if (annotation != null && mClientResolver != null)
		{
		  foundId = mClientResolver.GetObjectIdentity(o, type, annotation);
		  if (foundId != null)
		  {
			// An empty client id, or one that is already in the table, throws rather than letting
			// two objects share an id.
			if (foundId.Length == 0 || mObjectIdentityTable.ContainsKey(foundId))
			{
			  throw new SpcfXmlBinderException("Identity: " + foundId + " already exists.");
			}
			else
			{
			  // Client ids return true, marked idRef, so the object's content is not written
			  // inline.
			  mObjectIdentityTable.Add(foundId, o);
			  attribute.Append("xmlns:idRef");
			  identity.Append(foundId);
			  return true;
			}
		  }
		}

		// Look in used objects
		if (mIgnoreUnusedObjectIdentities)
		{
		  // In the second pass only objects recorded as repeats get an id; any other object leaves
		  // both builders untouched.
		  if (mUsedObjectIdentitiesTable.ContainsKey(o))
		  {
			foundId = mUsedObjectIdentitiesTable.GetItem(o);
			// Putting the object back in the table under its old id makes its next sighting take
			// the reference path above.
			mObjectIdentityTable.Add(foundId, o);
			attribute.Append("xmlns:objRef");
			identity.Append(foundId);
		  }
		}
		else
		{
		  // ask the identity resolver, or generate one randomly
		  foundId = null;
		  if (mObjectIdResolver != null)
		  {
			foundId = mObjectIdResolver.ResolveIdentity(o);
		  }
		  // A null or empty answer from the identity resolver falls back to a random unique id.
		  if (foundId == null || foundId.Equals(""))
		  {
			SpcfUniqueId randomId = SpcfUniqueId.GenerateRandomUniqueId();
			foundId = randomId.ToString();
		  }
		  mObjectIdentityTable.Add(foundId, o);
		  attribute.Append("xmlns:objRef");
		  identity.Append(foundId);
		}

		// False means the object's content must still be serialized, even when an id was attached.
		return false;
	  }

	  /// <summary>
	  /// Resolves an object from the specified identity
	  /// </summary>
	  /// <param name="identity"> object identity </param>
	  /// <param name="type"> class type of target object </param>
	  /// <param name="annotation"> annotation to determine how to resolve identity </param>
	  /// <returns> resolved instance </returns>
	  public virtual object ResolveIdentity(string identity, SpcfClass type, SpcfXmlBinderResolve annotation)
	  {

		// first look it up in our databse, and return it if we find it
		if (mObjectIdentityTable.ContainsKey(identity))
		{
		  // Ids already in the table, from serialization or earlier lookups, are answered without
		  // asking the client.
		  return mObjectIdentityTable.GetItem(identity);
		}

		// second ask the client
		if (annotation != null && mClientResolver != null)
		{
		  object idObject = mClientResolver.ResolveIdentity(identity, type, annotation);
		  if (idObject != null)
		  {
			// The client's answer is cached, so the same id resolves to the same instance later.
			mObjectIdentityTable.Add(identity, idObject);
			return idObject;
		  }
		}

		// An id found neither in the table nor through the client always throws.
		throw new SpcfXmlBinderException("resolveIdentity failed to resolve: " + identity);
	  }

	  /// <summary>
	  /// Determines if the type has a specified identity
	  /// </summary>
	  /// <param name="identity"> object identity </param>
	  /// <returns> boolean </returns>
	  public virtual bool IdentityHasObject(String identity)
	  {
		return mObjectIdentityTable.ContainsKey(identity);
	  }

	  /// <summary>
	  /// Adds an identity to our database
	  /// </summary>
	  /// <param name="identity"> object identity </param>
	  /// <param name="idObject"> target object instance </param>
	  public virtual void AddIdentity(String identity, object idObject)
	  {
		mObjectIdentityTable.Add(identity, idObject);
	  }

	  /// <summary>
	  /// When deserializing we can't instantiate an object until we know it's "real"
	  /// type. If the identity database already has an instance of the expected class
	  /// type then we can return it, if not then we instantiate one based on the type
	  /// and save it for later use.
	  /// </summary>
	  /// <param name="identity"> the object identity we're working off </param>
	  /// <param name="type"> the class we expect </param>
	  /// <returns> the loaded object </returns>
	  public virtual object GetObjectFromIdentity(string identity, SpcfClass type)
	  {
		if (IdentityHasObject(identity))
		{
		  return mObjectIdentityTable.GetItem(identity);
		}

		// An instance is created and registered before its content is read, so later references to
		// the same id share this object.
		object instance = SpcfXmlBinderUtilities.CreateObject(type);
		mObjectIdentityTable.Add(identity, instance);
		return instance;
	  }

	  /// <summary>
	  /// Identity Resolver delegate accessor
	  /// </summary>
	  public virtual ISpcfResolver ClientResolver
	  {
		  set
		  {
			mClientResolver = value;
		  }
	  }

	  /// <summary>
	  /// Object Identity Resolver accessor
	  /// </summary>
	  public virtual ISpcfObjectIdentityResolver ObjectIdentityResolver
	  {
		  set
		  {
			mObjectIdResolver = value;
		  }
	  }

	  /// <summary>
	  /// Accessor to notify this object resolver that the first pass is complete
	  /// </summary>
	  public virtual bool FirstPassCompleted
	  {
		  set
		  {
			// Any assignment, even false, replaces the id table; mUsedObjectIdentitiesTable is
			// kept for the second pass.
			mObjectIdentityTable = SpcfHashMap<Object, object>.CreateInstance<string, Object>();
			mIgnoreUnusedObjectIdentities = value;
		  }
	  }

	}

}
