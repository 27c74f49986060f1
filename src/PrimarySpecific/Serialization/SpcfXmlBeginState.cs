/*
 * Entry state for deserialization. On the first element it settles the root class type, either
 * from the constructor or by resolving the element's namespace uri through the context's namespace
 * resolver. It then pushes the child state that matches the type's shape: map, tagged list, plain
 * object document or collection. Maps and tagged lists are tested before the collection check, so
 * a type matching either of those takes its own state.
 */
using System;
using Intuit.Spc.Foundations.Primary.Serialization;
using Intuit.Spc.Foundations.Portability;
using Intuit.Spc.Foundations.Portability.Collections;
using Intuit.Spc.Foundations.Portability.Reflect;
using Intuit.Spc.Foundations.Primary.Xml;

namespace Intuit.Spc.Foundations.PrimarySpecific.Serialization
{

	/// <summary>
	/// Begin state handler
	/// </summary>
	public class SpcfXmlBeginState : SpcfXmlNodeState
	{

	  /// <summary>
	  /// Class type
	  /// </summary>
	  private SpcfClass mClassType;

	  /// <summary>
	  /// Creates an instance of SpcfXmlBeginState
	  /// </summary>
	  /// <param name="classType"> class type </param>
	  /// <param name="context"> deserialize context </param>
	  /// <param name="parentUri"> parent uri </param>
	  /// <param name="parentQName"> parent qname </param>
	  /// <param name="parentAttributes"> parent attributes </param>
	  public SpcfXmlBeginState(SpcfClass classType, ISpcfDeserializeContext context, String parentUri, String parentQName, SpcfList<SpcfXmlAttribute> parentAttributes) : base("", null, null, context, parentUri, parentQName, parentAttributes)
	  {
		mClassType = classType;
	  }

	  /// <summary>
	  /// Begin xml node handler
	  /// </summary>
	  /// <param name="uri"> namespace uri </param>
	  /// <param name="name"> local name </param>
	  /// <param name="qName"> qualified name </param>
	  /// <param name="attributes"> attributes </param>
	  public override void HandleBegin(string uri, string name, string qName, SpcfList<SpcfXmlAttribute> attributes)
	  {
		if (mClassType == null)
		{
		  String prefix = "";
		  // With no type given and no namespace uri, nothing identifies the root class, so this
		  // throws.
		  if (uri == null || uri.Length == 0)
		  {
			throw new SpcfXmlBinderException("Cannot deserialize. No namepace type info specified.");
		  }

		  if (qName != null && qName.Length > 0 && qName.Contains(":"))
		  {
			// A qualified name "a:Root" gives the prefix "a"; a name without a colon leaves the
			// prefix empty.
			prefix = qName.Substring(0, qName.IndexOf(":"));
		  }

		  // The resolved type is kept in mClassType, so any later call skips resolution.
		  mClassType = Context.NamespaceResolver.Resolve(new SpcfXmlNamespace(prefix, uri));
		}

		if (SpcfXmlBinderUtilities.IsMap(mClassType))
		{
		  // Every child state gets this state as its parent and the Object from the base state.
		  Context.PushState(new SpcfXmlMapChildState(name, Object, this, Context, null, uri, qName, attributes, true));
		}
		else if (SpcfXmlBinderUtilities.IsTaggedList(mClassType))
		{
		  Context.PushState(new SpcfXmlTaggedListChildState(name, Object, this, Context, null, uri, qName, attributes, true));
		}
		else if (!SpcfXmlBinderUtilities.IsCollection(mClassType))
		{
		  Context.PushState(new SpcfXmlDocumentState(name, Object, this, mClassType, Context, uri, qName, attributes));
		}
		else
		{
		  SpcfXmlNodeState state = new SpcfXmlCollectionChildState(name, Object, this, Context, null, uri, qName, attributes, true);
		  Context.PushState(state);
		}
	  }
	}

}
