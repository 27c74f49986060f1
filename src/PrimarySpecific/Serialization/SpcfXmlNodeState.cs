using System;
using Intuit.Spc.Foundations.Portability.Collections;
using Intuit.Spc.Foundations.Portability.Reflect;
using Intuit.Spc.Foundations.Portability;
using Intuit.Spc.Foundations.Portability.Annotations.Serialization;
using Intuit.Spc.Foundations.Primary.Xml;
using Intuit.Spc.Foundations.Primary.Serialization;

namespace Intuit.Spc.Foundations.PrimarySpecific.Serialization {
/// <summary/>
public abstract class SpcfXmlNodeState : ISpcfXmlNodeState {
  /// <summary/>
  public SpcfXmlNodeState(
    string              name,
    object              obj,
    SpcfXmlNodeState    parent,
    ISpcfDeserializeContext context,
    string              parentUri,
    string              parentQName,
    SpcfList<SpcfXmlAttribute>  parentAttributes) {

    // The name, URI, qualified name and attributes are those of the element that opened this
    // state; LinkHref, Uri and QName all read from them.
    mName       = name;
    mObj        = obj;
    mParent     = parent;
    mContext    = context;
    mParentUri  = parentUri;
    mParentQName= parentQName;
    mParentAttributes = parentAttributes;
  }

  /// <summary/>
  public virtual void HandleBegin (string uri, string name, string qName,
    SpcfList<SpcfXmlAttribute> attributes) {
    // Each concrete state overrides only the callbacks it expects, so an unexpected begin, end or
    // content event fails loudly here.
    throw new SpcfNotImplementedException("SpcfXmlNodeState.HandleBegin not implemented.");
  }
  /// <summary/>
  public virtual void HandleEnd (string uri, string name, string qName) {
    throw new SpcfNotImplementedException("SpcfXmlNodeState.HandleEnd not implemented.");
  }
  /// <summary/>
  public virtual void HandleContent (string content) {
    throw new SpcfNotImplementedException("SpcfXmlNodeState.HandleContent not implemented.");
  }

  /// <summary/>
  protected virtual void AddChild(SpcfXmlNodeState child) {
    mChildren.Add(child);
  }
  
  /// <summary/>
  protected virtual void AppendNewChildNodeState(
    string name, SpcfProperty property, string uri, string qName,
    SpcfList<SpcfXmlAttribute> attributes) {

    // The checks run in a fixed order, array before primitive before map before collection before
    // tagged list, so a type matching several tests gets the first state; anything matching none
    // is handled as a plain object.
    SpcfXmlNodeState childNode = null;

    SpcfClass propertyType = property.PropertyType;
    if (SpcfXmlBinderUtilities.IsArray(propertyType)) {
      childNode = new SpcfXmlFixedArrayChildState(name, Object, this, Context, property, uri, qName, attributes);
    }
    else if(SpcfXmlBinderUtilities.IsPrimitive(propertyType)) {
      childNode = new SpcfXmlPrimitiveChildState(name, Object, this, Context, property, uri, qName, attributes);
    }
    else if(SpcfXmlBinderUtilities.IsMap(propertyType)) {
      childNode = new SpcfXmlMapChildState(name, Object, this, Context, property, uri, qName, attributes, false);
    }
    else if(SpcfXmlBinderUtilities.IsCollection(propertyType)) {
      childNode = new SpcfXmlCollectionChildState(name, Object, this, Context, property, uri, qName, attributes, false);
    }
    else if (SpcfXmlBinderUtilities.IsTaggedList(propertyType)) {
      childNode = new SpcfXmlTaggedListChildState(name, Object, this, Context, property, uri, qName, attributes, false);
    }
    else {
      childNode = new SpcfXmlObjectChildState(name, Object, this, Context, property, uri, qName, attributes);
    }

    // The child is recorded before it is pushed so the parent already owns it when the context
    // starts routing events to it.
    AddChild(childNode);
    Context.PushState(childNode);
  }

  /// <summary/>
  protected virtual SpcfProperty GetProperty (SpcfClass classType, string name) {
    SpcfProperty retVal = null;
    try {
      // A property reachable through a private accessor on an ancestor is preferred, but only if
      // it is writable; otherwise the lookup falls through to the ordinary property search.
      if (classType.HasAncestorPropertyWithPrivateAccessor(name)) {
        retVal = classType.GetAncestorPropertyWithPrivateAccessor(name);
        if (retVal != null && ! retVal.CanWrite()) {
          retVal = null;
        }
      }
      if (retVal == null && classType.HasProperty(name, true)) {
        retVal = classType.GetProperty(name, true);
      }
      // A property that exists but cannot be written is reported apart from a missing one, so the
      // two messages tell the cases apart.
      if (retVal != null && ! retVal.CanWrite() ) {
        throw new SpcfXmlBinderException("No property found with write access for name: " + name + ".");
      }
      if (retVal == null) {
        throw new SpcfXmlBinderException("No property found for name: " + name + ".");
      }
    }catch(SpcfClassNoSuchMethodException e) {
      throw new SpcfXmlBinderException("No property found for name: " + name + ".", e);
    }
    return retVal;
  }

  /// <summary/>
  protected virtual bool HasLinkHref() {
    // LinkHref returns an empty string, not null, when there is no attribute, so both are treated
    // as no link.
    string href = LinkHref;
    return href != null && href.Length > 0;
  }
  /// <summary/>
  protected virtual object ResolveHref (string qName) {
    // Returns null when the element carries no link, so callers must check HasLinkHref first if
    // null is a meaningful value.
    object retVal = null;
    if(HasLinkHref()) {
      ISpcfLinkResolver resolver = Context.LinkResolver;
      if (resolver == null) {
        throw new SpcfXmlBinderException("Link found: " + LinkHref + ", but no ISpcfLinkResolver provided for: " + qName);
      }
      try {
        retVal = resolver.Resolve(LinkHref, mContext.ObjectResolver);
        // When an identity reference was set, the resolved object is registered under it so later
        // references to that identity get the same instance.
        if( mIdentityRef != null) {
          mContext.ObjectResolver.AddIdentity(mIdentityRef, retVal);
        }
      }
      catch(Exception e) {
        throw new SpcfXmlBinderException("Failed resolving link: " + LinkHref + ", but no ISpcfLinkResolver provided for: " + qName, e);
      }
    }
    return retVal;
  }
  /// <summary/>
  protected virtual SpcfClass GetTypeFromUri(SpcfArrayList<SpcfClass> genericElementTypes) {
    SpcfClass retVal = null;
    // An invalid URI gives null instead of an exception; genericElementTypes is filled by the
    // lookup with the type parameters it finds.
    if (SpcfXmlBinderUtilities.IsValidUri(Uri)) {
      retVal = SpcfXmlBinderUtilities.GetClassAndElementParametersFromUri(Context.NamespaceResolver, Uri, QName, genericElementTypes);
    }
    return retVal;
  }

  protected virtual SpcfClass GetTypeFromUri(string qName, string uri)
  {
      SpcfClass retVal = null;
      if (SpcfXmlBinderUtilities.IsValidUri(uri))
      {
          // The type parameters found are collected into a throwaway list, so this overload yields
          // only the class.
          retVal = SpcfXmlBinderUtilities.GetClassAndElementParametersFromUri(Context.NamespaceResolver, uri, qName, SpcfArrayList<object>.CreateInstance<SpcfClass>());
      }
      return retVal;
  }

  /// <summary/>
  protected virtual bool HasUriTypeInfo() {
    // Evaluates the URI type lookup afresh on every call, since TypeFromUri caches nothing.
    return TypeFromUri != null;
  }

  protected virtual bool IsInjectedXml(SpcfList<SpcfXmlAttribute> attributes)
  {
    if(attributes != null)
    {
      for (int i = 0; i < attributes.Size; i++)
      {
        SpcfXmlAttribute a = attributes.GetItem(i);
        // An element whose attribute names contain this namespace prefix is handed to the
        // injected-data state instead of normal binding.
        if(a.Name.Contains("xmlns:Spcf"))
        { 
          return true;
        }
      }
    }
    return false;

  }


  protected virtual void ResolveInjected(string uri, string name, string qName
    , SpcfList<SpcfXmlAttribute> attributes)
  {
    SpcfXmlInjectedDataState injectedState = new SpcfXmlInjectedDataState(name, Object, this, Context, uri, qName, attributes);

    AddChild(injectedState);
    Context.PushState(injectedState);
  }


  /// @deprecated Don't use the getter/setter methods, use field naming conventions instead.
  public virtual object Object {
    get { return mObj; }
    set { mObj = value; }
  }
  /// @deprecated Don't use the getter/setter methods, use field naming conventions instead.            
  public virtual string Name {
    get { return mName; }
  }
  /// @deprecated Don't use the getter/setter methods, use field naming conventions instead.            
  public virtual SpcfXmlNodeState Parent {
    get { return mParent; }
  }
  /// @deprecated Don't use the getter/setter methods, use field naming conventions instead.            
  public virtual SpcfArrayList<SpcfXmlNodeState> Children {
    get { return mChildren; }
  }
  /// @deprecated Don't use the getter/setter methods, use field naming conventions instead.            
    public virtual ISpcfDeserializeContext Context {
    get { return mContext; }
  }
  /// @deprecated Don't use the getter/setter methods, use field naming conventions instead.            
  protected virtual string IdRef {
    set {
      mIdentityRef = value;
    }
  }
  /// @deprecated Don't use the getter/setter methods, use field naming conventions instead.            
  protected virtual string LinkHref {
    get {
      if(mParentAttributes != null) {
        // Only the first attribute whose qualified name is exactly "xlink:href" counts; the match
        // is ordinal and case-sensitive.
        foreach (SpcfXmlAttribute att in mParentAttributes) {
          if (att.QualifiedName.Equals("xlink:href")) {
            return att.Value;
          }
        }
      }
      return "";
    }
  }
  /// @deprecated Don't use the getter/setter methods, use field naming conventions instead.            
  protected virtual SpcfList<SpcfXmlAttribute> Attributes {
    get { return mParentAttributes; }
  }

  /// @deprecated Don't use the getter/setter methods, use field naming conventions instead.            
  protected virtual string  Uri {
    get { return mParentUri; }
  }
  /// @deprecated Don't use the getter/setter methods, use field naming conventions instead.            
  protected virtual string  QName {
    get { return mParentQName; }
  }
  /// @deprecated Don't use the getter/setter methods, use field naming conventions instead.            
  protected virtual SpcfClass TypeFromUri {
    get { return GetTypeFromUri(SpcfArrayList<object>.CreateInstance<SpcfClass>()); }
  }

  private string mName;
  private SpcfXmlNodeState mParent;
  private ISpcfDeserializeContext mContext;
  private SpcfArrayList<SpcfXmlNodeState> mChildren = SpcfArrayList<object>.CreateInstance<SpcfXmlNodeState>();
  private string mParentUri;
  private string mParentQName;
  private SpcfList<SpcfXmlAttribute> mParentAttributes;
  private object mObj;
  private string mIdentityRef;

}


/// @cond SpcfDeprecatedAPI

/// <summary/>
public class SpcfXmlTaggedListBaseChildState : SpcfXmlNodeState {

  /// <summary/>
  public SpcfXmlTaggedListBaseChildState(
    string            name,
    object            obj,
    SpcfXmlNodeState  parent,
    ISpcfDeserializeContext context,
    SpcfProperty      property,
    string              parentUri,
    string            parentQName,
    SpcfList<SpcfXmlAttribute> parentAttributes)
    : base(name, obj, parent, context, parentUri, parentQName, parentAttributes) {
      mProperty = property;
      mListOfObjects = SpcfArrayList<object>.CreateInstance<SubstituteTaggedValueRepresentation>();
  }

  //PUBLIC METHODS FOR TAGGED LIST

  /// <summary/>
  public virtual void AddArrayElementObject(SubstituteTaggedValueRepresentation taggedValue) {
    mListOfObjects.Add(taggedValue);
  }

  /// @deprecated Don't use the getter/setter methods, use field naming conventions instead.            
  protected virtual SpcfXmlBinderResolve XmlBinderResolveAnnotation {
    get {
      SpcfAnnotation xmlBinderResolveAnno = mProperty.GetAnnotation(typeof(SpcfXmlBinderResolve));

      SpcfXmlBinderResolve retVal = null;
      if(xmlBinderResolveAnno != null)
      {
        retVal = (SpcfXmlBinderResolve)xmlBinderResolveAnno.EncapsulatedAnnotation;
      }
      return retVal;
    }
  }

  /// @deprecated Don't use the getter/setter methods, use field naming conventions instead.            
  protected virtual SpcfProperty Property {
    get { return mProperty; }
  }

  /// @deprecated Don't use the getter/setter methods, use field naming conventions instead.            
  protected virtual SpcfArrayList<SubstituteTaggedValueRepresentation> ListOfObjects {
    get { return mListOfObjects; }
  }

  private SpcfArrayList<SubstituteTaggedValueRepresentation> mListOfObjects;
  private SpcfProperty mProperty;
}

/// @endcond

/// <summary/>
public class SpcfXmlTaggedListChildState : SpcfXmlTaggedListBaseChildState {

  /// <summary/>
  public SpcfXmlTaggedListChildState(
    string name
    , object obj
    , SpcfXmlNodeState parent
    , ISpcfDeserializeContext context
    , SpcfProperty property
    , string parentUri
    , string parentQName
    , SpcfList<SpcfXmlAttribute> parentAttributes
    , bool rootNode)

    : base(name, obj, parent, context, property, parentUri, parentQName, parentAttributes) {
      mRootNode = rootNode;

      //Strong assumption that we will have something of the form: AssociationList<String, TaggedValue<String,String>> or AssociationList<String,TaggedValue<String, CustomInvoice>>
      //Process the type parameters here at the beginning and informatoin for the children if not of primitive type
      if (!HasLinkHref()) {
        // A linked tagged list skips type discovery and the property count, so the three type
        // fields stay null and are only needed on the non-link path in HandleEnd.
        SpcfArrayList<SpcfClass> typeParams = SpcfArrayList<object>.CreateInstance<SpcfClass>();
        mCollectionType = GetTypeFromUri(typeParams);
        // The URI must carry exactly two type parameters: the first is the value type and the
        // second the tagged value type.
        if (typeParams == null || typeParams.Size != 2) {
          throw new SpcfXmlBinderException("Must have two parameter types from uri for tagged list types: " + Uri);
        }
        mTaggedValueType = typeParams.GetItem(1);
        mGenericParameterType = typeParams.GetItem(0);
        mTotalPropertyCount = GetPropertyCount(mTaggedValueType);
      }
  }

  /// <summary/>
  public override void HandleBegin (string uri, string name, string qName,
    SpcfList<SpcfXmlAttribute> attributes) {
    mCurrentElementName = name;
    if (IsInjectedXml(attributes))
    {
        ResolveInjected(uri, name, qName, attributes);
        return;
    }
    // A zero count marks the start of a new tagged entry, so a fresh holder is made before its
    // first field arrives.
    if(mCurrentPropertyCount == 0) {
      mTaggedValue = new SubstituteTaggedValueRepresentation();
    }

    SpcfClass clazz = null;
    // Only the "Value" element gets the generic parameter type; other elements get their type from
    // the URI or stay null.
    if (name == "Value") {
      clazz = mGenericParameterType;
    }



    //Override primitive name with uri
    SpcfClass uriClazz = null;
    // A type named in the element's own URI overrides the type chosen by name.
    if(HasUriTypeInfo()) {
      uriClazz = GetTypeFromUri(qName, uri);
      if (uriClazz != null) {
        clazz = uriClazz;
      }
    }

    SpcfXmlNodeState childState = null;
    SpcfXmlBinderResolve xmlBinderResolveAnnotation = null;
    // The root tagged list has no owning property, so it has no resolve annotation to pass down.
    if(!mRootNode) {
      xmlBinderResolveAnnotation = XmlBinderResolveAnnotation;
    }

    bool isPrimitive = SpcfXmlBinderUtilities.IsPrimitive(clazz);
    if (isPrimitive) {
      //Current element state is the primitive type
      childState = new SpcfXmlCollectionElementPrimitiveChildState(name, clazz, this, Context, uri, qName, attributes);
    }else {
      //Current element state is an object state
      childState = new SpcfXmlCollectionElementObjectChildState(name, clazz, this, Context, uri, qName, attributes, xmlBinderResolveAnnotation);
    }
    AddChild(childState);
    Context.PushState(childState);
  }

    /// <summary/>
  public override void HandleEnd (string uri, string name, string qName) {
    Object retVal = null;
    if (HasLinkHref()) {
      retVal = ResolveHref(qName);
    }else {
      retVal = SpcfXmlBinderUtilities.CreateObject(mCollectionType);
      ISpcfParameterizedType parameterizedType = (ISpcfParameterizedType) retVal;
      // The list is typed with the value type first and the tagged value type second, the same
      // order as the URI parameters.
      parameterizedType.TypeParams = new SpcfClass[]{ mGenericParameterType, mTaggedValueType };
      SpcfXmlBinderUtilitiesNT.AddItemsToTaggedList(retVal, ListOfObjects, mTaggedValueType);
    }

    // A nested list sets its value on the owning property and pops; the root list pops itself and
    // pushes an end state that carries the finished object up.
    if (!mRootNode) {
      Property.SetValue(Object, retVal);
      Context.PopState();
    }else {
      Context.PopState();
      SpcfXmlNodeState child = new SpcfXmlEndState(Name, retVal, Parent, Context, Uri, QName, Attributes);
      Context.PushState(child);
    }
  }

  private int GetPropertyCount(SpcfClass classType) {
    int retVal = 0;
    SpcfProperty[] privateAccessors = classType.AncestorPropertiesWithPrivateAccessor;
    // The count covers writable ancestor properties with private accessors plus the ordinary
    // properties, minus those FilterProperty rejects; it must equal the number of fields each
    // entry sends before the entry is closed.
    foreach(SpcfProperty property in privateAccessors) {
      bool filter = FilterProperty(property);
      if (!filter) {
        retVal ++;
      }
    }
    SpcfProperty[] nonPrivateAccessor = classType.GetProperties(true);
    foreach(SpcfProperty property in nonPrivateAccessor) {
      bool filter = FilterProperty(property);
      if (!filter) {
        retVal ++;
      }
    }
    return retVal;
  }

  private bool FilterProperty(SpcfProperty property) {
    // Read-only, write-only and indexed properties are left out of the count.
    if (!property.CanRead() || !property.CanWrite()) {
      return true;
    }
    SpcfClass[] parameterTypes = property.GetGetMethod(true).ParameterTypes;
    if (parameterTypes != null && parameterTypes.Length > 0) {
      return true;
    }
    return false;
  }

  public virtual object TaggedListObject {
    set  {
      //If currentElement name Value, set it to the object
      //else If the current element name is TagString, set it to the Tag String
      //else If the current element name is DefaultValue, set boolean value
      if (mCurrentElementName == "Value") {
        mTaggedValue.ValueObject = value;
        mCurrentPropertyCount ++;
      }
      else if (mCurrentElementName == "TagString") {
        mTaggedValue.Tags = (string) value;
        mCurrentPropertyCount ++;
      }
      else if (mCurrentElementName == "DefaultValue") {
        mTaggedValue.Default = (bool)value;
        mCurrentPropertyCount ++;
      }else {
        mTaggedValue.AddSubclassedProperty(mCurrentElementName, value);
        mCurrentPropertyCount ++;
      }
      // An entry is appended only once exactly the expected number of fields has been seen; with a
      // count of 3, the third field closes the entry and resets the counter to 0 for the next one.
      if (mTotalPropertyCount == mCurrentPropertyCount) {
        AddArrayElementObject(mTaggedValue);
        mCurrentPropertyCount = 0;//reset
      }
    }
  }

  private bool mRootNode;
  internal SpcfClass mCollectionType;
  internal SpcfClass mTaggedValueType;
  internal SpcfClass mGenericParameterType;
  private SubstituteTaggedValueRepresentation mTaggedValue;
  private string mCurrentElementName;
  //The number of properties in the class
  private int mTotalPropertyCount;
  //The number of properties seen so far
  private int mCurrentPropertyCount;
}

/// <summary/>
public class SubstituteTaggedValueRepresentation {
  //A representation of a tagged value that contains an object, string tags and a boolean default
  private object mValueObject;
  /// <summary>
  /// Tags start as an empty string, so an entry with no TagString element keeps an empty value, not
  /// null.
  /// </summary>
  private string mTags = "";
  private bool mDefault;

  private SpcfHashMap<string, object> subclassedPropertyMap = SpcfHashMap<object, object>.CreateInstance<string,object>();

  /// <summary/>
  public SubstituteTaggedValueRepresentation() {
  }

  /// <summary/>
  public virtual void AddSubclassedProperty(string name, object obj) {
    // Uses Add, so storing the same element name twice in one entry follows that map's rule for
    // duplicate keys.
    subclassedPropertyMap.Add(name, obj);
  }



  /// @deprecated Don't use the getter/setter methods, use field naming conventions instead.          
  public virtual object ValueObject {
    get { return mValueObject; }
    set { mValueObject = value; }
  }

  /// @deprecated Don't use the getter/setter methods, use field naming conventions instead.          
  public virtual bool Default {
    get { return mDefault; }
    set { mDefault = value; }
  }

  /// @deprecated Don't use the getter/setter methods, use field naming conventions instead.          
  public virtual string Tags {
    get { return mTags; }
    set { mTags = value; }
  }

  /// @deprecated Don't use the getter/setter methods, use field naming conventions instead.          
  public virtual SpcfHashMap<string, object> SubclassedPropertyMap {
    get {
      return subclassedPropertyMap;
    }
  }
}
}
