using System;
using Intuit.Spc.Foundations.Portability;
using Intuit.Spc.Foundations.Portability.Reflect;
using Intuit.Spc.Foundations.Portability.Annotations.Serialization;
using Intuit.Spc.Foundations.Primary;
using Intuit.Spc.Foundations.Primary.Serialization;
using Intuit.Spc.Foundations.Primary.Xml;

namespace Intuit.Spc.Foundations.PrimarySpecific.Serialization
{
	/// <summary>
	/// Writes an object graph as XML elements. Holds per-call state (link resolver, namespace
	/// resolver, root linking flag) in fields, so one instance must not serve two Serialize calls
	/// at once.
	/// </summary>
	public class SpcfXmlSerializationHandler
	{
		private SpcfObjectResolver mDefaultResolver;
		private ISpcfXmlNamespaceResolver mNamespaceResolver;
		private ISpcfLinkResolver mLinkResolver;
		private bool mLinkRoot;
		private ISpcfXmlBinderDataInjector mDataInjector;

		public SpcfXmlSerializationHandler(ISpcfObjectResolver objectResolver)
		{
			// Only an exact SpcfObjectResolver is kept; a null or any other implementation,
			// including a subclass, is replaced by a fresh default resolver.
			if (objectResolver != null && objectResolver.GetType().Equals(typeof(SpcfObjectResolver)))
			{
				mDefaultResolver = (SpcfObjectResolver) objectResolver;
			}
			else
			{
				mDefaultResolver = new SpcfObjectResolver();
			}
		}

		/// <summary>
		/// The link resolver, root flag and namespace resolver replace whatever an earlier call
		/// set, and obj must not be null because its runtime type picks the root element.
		/// </summary>
		public virtual void Serialize(SpcfXmlWriter writer, object obj, ISpcfLinkResolver linkResolver, bool linkRoot, ISpcfXmlNamespaceResolver namespaceResolver)
		{
			mLinkResolver    = linkResolver;
			mLinkRoot        = linkRoot;
			mNamespaceResolver = namespaceResolver;
			SerializeImpl(writer, obj, SpcfClass.CreateInstance(obj.GetType()), null, true);
			// Set only after the whole graph is written, so identity tracking in the resolver sees
			// every object of the first pass before this flag changes.
			mDefaultResolver.FirstPassCompleted = true;
		}

		public virtual void Serialize(SpcfXmlWriter writer, object obj, ISpcfResolver resolver,
			ISpcfXmlNamespaceResolver namespaceResolver)
		{
			// This overload leaves the link resolver and root flag as an earlier call left them,
			// so links can still be written if the other overload ran first.
			mDefaultResolver.ClientResolver = resolver;
			mNamespaceResolver = namespaceResolver;
            SerializeImpl(writer, obj, SpcfClass.CreateInstance(obj.GetType()), null, true);
			mDefaultResolver.FirstPassCompleted = true;
        }

		/// <summary>
		/// Writes one element for obj, where property is null only at the root. An excluded
		/// property produces no output at all, not even an empty element.
		/// </summary>
		private void SerializeImpl(SpcfXmlWriter writer, object obj, SpcfClass 
			classType, SpcfProperty property, bool atRoot)
		{
			SpcfXmlBinderExcludeElement exclude = GetBinderExcludeAnnotation(property);
			if (exclude != null)
				return;

            if (atRoot)
            {
                // A root map, list, set or tagged list is written by SerializeMap,
                // SerializeCollection or SerializeTaggedValueList, which open and close their own
                // element, so returning here avoids a second end element.
                if (SpcfXmlBinderUtilities.IsMap(classType))
                {
                    SerializeMap(writer, obj, classType, property, atRoot);
                    return;
                }
                if (SpcfXmlBinderUtilities.IsTaggedList(classType))
                {
                    SerializeTaggedValueList(writer, obj, classType, property, atRoot);
                    return;
                }
                if (SpcfXmlBinderUtilities.IsCollection(classType))
                {
                    SerializeCollection(writer, obj, classType, property, atRoot);
                    return;
                }
                else
                {
                    WriteStartElementWithNamespaceTypeInfo(writer, classType, atRoot);
                }
            }
            else
            {
				// The property type may be abstract when the actual value is not.
				// However, the serialization structure pretends to know the concrete
				// type.  Using the property method name explicitly for that case.
				if (property.PropertyType.IsAbstract())
				{
					WriteStartElementWithNamespaceTypeInfo(writer, classType, atRoot);
				}
				else
				{
                    writer.WriteStartElement(SpcfXmlBinderUtilitiesNT.EncodeName(classType.SimpleName));
				}
            }

			// A link and an identity reference are alternatives to writing the body; the body is
			// written only when neither applies.
			SpcfXmlBinderResolve resolve = GetBinderResolveAnnotation(property);
			if (!AddLink(writer, classType, obj, resolve, atRoot) &&
				!AlreadySerialized(writer, obj, classType, resolve))
			{
				SerializeImpl(writer, obj, classType, false);
			}
            // Injected data at the root goes inside the root element, just before it closes.
            if (atRoot) WriteInjectedData(writer, obj);
			writer.WriteEndElement();			
		}

		/// <summary>
		/// Writes only the content of an element, either the primitive text or one child per
		/// property; the caller owns the start and end tags.
		/// </summary>
		private void SerializeImpl(SpcfXmlWriter writer, object obj, SpcfClass classType, bool atRoot)
		{
			object rep;

            // A select number of Hibernate objects sometimes get serialized.
            if (obj != null)
            {
                rep = GetProxyImplementation(obj);
                if (rep != null) obj = rep;
            }

			if (SpcfXmlBinderUtilities.IsPrimitiveType(classType))
			{
				SerializePrimitive(writer, obj, classType);
			}
			else
			{
				// Inherited properties with private accessors come first and declared properties
				// after, so the child order follows that sequence.
				SpcfProperty[] properties = classType.AncestorPropertiesWithPrivateAccessor;
				foreach (SpcfProperty property in properties)
				{
					SerializeProperty(writer, obj, property, atRoot);
				}
				properties = classType.GetProperties(true);
				foreach (SpcfProperty property in properties)
				{
					SerializeProperty(writer, obj, property, atRoot);
				}
			}
		}

		/// <summary>
		/// Returns the real object behind a lazy-loading proxy, or null when obj is not one.
		/// Detection works by calling getHibernateLazyInitializer and then getImplementation
		/// through reflection; any failure along the way, such as a missing method, means not a
		/// proxy.
		/// </summary>
		private object GetProxyImplementation(object obj)
		{
            object impl = null;
            if (obj != null)
			{
				try
				{
                    object implClzInstance;
                    SpcfClass objClzInfo = SpcfClass.CreateInstance(obj);
					SpcfMethod lazyInitGetter = objClzInfo.GetMethodInHierarchy("getHibernateLazyInitializer", new Type[0], true);
					implClzInstance = lazyInitGetter.Invoke(obj, new object[0]);
					
					if( implClzInstance != null )
					{
						SpcfClass implClzInfo     = SpcfClass.CreateInstance(implClzInstance);
						SpcfMethod implGetter   = implClzInfo.GetMethodInHierarchy("getImplementation", new Type[0], true);
						impl = implGetter.Invoke(implClzInstance, new object[0] );
					}
				}
				catch (Exception)
				{
                    // The object is not a proxy. Therefore delegate serialization to the
                    // default object and continue on.
				}
			}
            return impl;
		}

		/// <summary>
		/// A property is skipped when it is filtered, excluded or its value is null; a null value
		/// writes no element at all.
		/// </summary>
		private void SerializeProperty(SpcfXmlWriter writer, object obj, SpcfProperty property, bool atRoot)
		{
            if (FilterProperty(property)) return;
            
            SpcfXmlBinderExcludeElement exclude = GetBinderExcludeAnnotation(property);
            if (exclude != null)
                return;

			SpcfMethod getMethod = property.GetGetMethod(true);
			object value = getMethod.Invoke(obj, null);

			if (value != null)
			{
                object impl = GetProxyImplementation(value);
                if (impl != null)
                    value = impl;

                SpcfClass classType = SpcfClass.CreateInstance(value.GetType());
				// The branch order matters: primitive, array, map, collection, tagged list, then
				// plain object. A type that passes more than one test is handled by the first.
				if (SpcfXmlBinderUtilities.IsPrimitive(classType))
				{
                    writer.WriteStartElement(SpcfXmlBinderUtilitiesNT.EncodeName(property.Name));
                    SerializePrimitive(writer, value, classType);
                    writer.WriteEndElement();
				}
				else if (SpcfXmlBinderUtilities.IsArray(classType))
				{
                    writer.WriteStartElement(SpcfXmlBinderUtilitiesNT.EncodeName(property.Name));
                    SerializeFixedArray(writer, value, classType, property, atRoot);
					WriteInjectedData(writer, value);
					writer.WriteEndElement();
				}
				else if (SpcfXmlBinderUtilities.IsMap(classType))
				{
                    // Maps, collections and tagged lists write their own element named after the
                    // property, so no start element is opened here.
                    SerializeMap(writer, value, classType, property, atRoot);
				}
                else if (SpcfXmlBinderUtilities.IsCollection(classType))
                {
                    SerializeCollection(writer, value, classType, property, atRoot);
                }
				else if (SpcfXmlBinderUtilities.IsTaggedList(classType))
				{
					SerializeTaggedValueList(writer, value, classType, property, atRoot);
				}
				else
				{
					// The only time to include the dynamic type information is when the
					// client has dynamically selected the implemnting object as opposed
					// to the concrete type dictated by the data model and this has been
					// done through the setter and the declared property type and the
					// dynamic type are not the same.
					bool explicitlyIncludeTypeInformation = false;
					// Example: a property declared as a concrete Base that holds a Derived writes
					// namespace and type info, so a reader can rebuild a Derived and not a Base.
					if (!classType.IsAbstract()
						&& !property.PropertyType.IsAbstract()
						&& !classType.Equals(property.PropertyType))
					{
						explicitlyIncludeTypeInformation = true;
					}

					SpcfXmlBinderResolve resolve = GetBinderResolveAnnotation(property);
					// When a link is written, AddLink has already emitted a complete element for
					// the property, so nothing more is written here.
					if (!AddLink(writer, classType, value, property.Name, resolve, atRoot))
					{
						// If the property type of the class is abstract, the concrete
						// type of the object needs to be handled as a special case.
						// The same is true for when there is a dynamic implementation
						// of the interface declared by the concrete type (CGLib)
						// supposed to be exposed by the concrete type.
						if (property.PropertyType.IsAbstract() || explicitlyIncludeTypeInformation)
						{
							WriteStartElementWithNamespaceTypeInfo(writer, classType, null, 
                                                                   SpcfXmlBinderUtilitiesNT.EncodeName(property.Name),
																   atRoot);                            
						}
                        else
						{
                            writer.WriteStartElement(SpcfXmlBinderUtilitiesNT.EncodeName(property.Name));
						}
						
						if (!AlreadySerialized(writer, value, classType, resolve))
						{
							SerializeImpl(writer, value, classType, false);
						}
						WriteInjectedData(writer, value);
						writer.WriteEndElement();
					}
				}
			}
		}

        /// <summary>
        /// Same as SerializeProperty, except that primitive, array and plain object values always
        /// carry namespace and type info, because tagged values have no fixed declared type.
        /// </summary>
        private void SerializeTaggedValueProperty(SpcfXmlWriter writer, object obj, SpcfProperty property, bool atRoot)
        {
            if (FilterProperty(property)) return;

            SpcfXmlBinderExcludeElement exclude = GetBinderExcludeAnnotation(property);
            if (exclude != null)
                return;

            SpcfMethod getMethod = property.GetGetMethod(true);
            object value = getMethod.Invoke(obj, null);

            if (value != null)
            {
                object impl = GetProxyImplementation(value);
                if (impl != null)
                    value = impl;

                SpcfClass classType = SpcfClass.CreateInstance(value.GetType());
                if (SpcfXmlBinderUtilities.IsPrimitive(classType))
                {
                    WriteStartElementWithNamespaceTypeInfo(writer, classType, null,
                                                           SpcfXmlBinderUtilitiesNT.EncodeName(property.Name),
                                                           atRoot);
                    SerializePrimitive(writer, value, classType);
                    writer.WriteEndElement();
                }
                else if (SpcfXmlBinderUtilities.IsArray(classType))
                {
                    WriteStartElementWithNamespaceTypeInfo(writer, classType, null,
                                                           SpcfXmlBinderUtilitiesNT.EncodeName(property.Name),
                                                           atRoot);
                    SerializeFixedArray(writer, value, classType, property, atRoot);
                    WriteInjectedData(writer, value);
                    writer.WriteEndElement();
                }
                else if (SpcfXmlBinderUtilities.IsMap(classType))
                {
                    SerializeMap(writer, value, classType, property, atRoot);
                }
                else if (SpcfXmlBinderUtilities.IsCollection(classType))
                {
                    SerializeCollection(writer, value, classType, property, atRoot);
                }
                else if (SpcfXmlBinderUtilities.IsTaggedList(classType))
                {
                    SerializeTaggedValueList(writer, value, classType, property, atRoot);
                }
                else
                {
                    SpcfXmlBinderResolve resolve = GetBinderResolveAnnotation(property);
                    if (!AddLink(writer, classType, value, property.Name, resolve, atRoot))
                    {
                        // The only time to include the dynamic type information is when the
                        // client has dynamically selected the implemnting object as opposed
                        // to the concrete type dictated by the data model and this has been
                        // done through the setter and the declared property type and the
                        // dynamic type are not the same.
                        WriteStartElementWithNamespaceTypeInfo(writer, classType, null,
                                                               SpcfXmlBinderUtilitiesNT.EncodeName(property.Name),
                                                               atRoot);

                        if (!AlreadySerialized(writer, value, classType, resolve))
                        {
                            SerializeImpl(writer, value, classType, false);
                        }
                        WriteInjectedData(writer, value);
                        writer.WriteEndElement();
                    }
                }
            }
        }

        private void WriteStartElementWithNamespaceTypeInfo(SpcfXmlWriter writer, SpcfClass classType, 
																		bool atRoot)
        {
            WriteStartElementWithNamespaceTypeInfo(writer, classType, null, classType.SimpleName, atRoot);
        }

        /// <summary>
        /// Any failure of the namespace resolver, including a null resolver, is wrapped with the
        /// type's full name. The result must not be null, because its Uri and Prefix are read.
        /// </summary>
        private void WriteStartElementWithNamespaceTypeInfo(SpcfXmlWriter writer, SpcfClass classType, 
																SpcfClass[] genericParameters, string elementName, 
															    bool atRoot)
		{               
			SpcfXmlNamespace ns = null;
			try
			{
				ns = mNamespaceResolver.Resolve(classType, genericParameters);
			}
			catch (Exception e)
			{
				throw new SpcfXmlBinderException("Unexpected failure resolving class to namespace for type: " +
					classType.FullName, e);
			}
            writer.WriteStartElement(SpcfXmlBinderUtilitiesNT.EncodeName(elementName), 
                                     SpcfXmlBinderUtilitiesNT.EncodeName(ns.Uri),
                                     SpcfXmlBinderUtilitiesNT.EncodeName(ns.Prefix));
			// The xlink namespace is declared on the root, so that xlink:href attributes lower in
			// the tree can use the prefix.
			if (atRoot)
			{
				writer.ForceNSFragment("http://www.w3.org/1999/xlink", "xlink");
			}
		}
        
		/// <summary>
		/// Writes map entries as key and value elements in turn, with no entry wrapper; the first
		/// type parameter types the key and the second the value. An entry with a null key or null
		/// value is dropped whole so the pairs stay aligned.
		/// </summary>
		private void SerializeMap(SpcfXmlWriter writer, object o, SpcfClass classType, 
								  SpcfProperty property, bool atRoot)
		{
            string elementName;
            if (property != null)
            {
                elementName = property.Name;
            }
            else
            {
                elementName = classType.SimpleName;
            }
            
			SpcfClass[] mapEntryTypes = SpcfXmlBinderUtilities.GetMapTypeParameters(o);
			if (mapEntryTypes == null)
				throw new SpcfXmlBinderException("XML Binder can only serialize collection types that support ISpcfParameterizedType");

            WriteStartElementWithNamespaceTypeInfo(writer, classType, mapEntryTypes,                                                    
                                                   SpcfXmlBinderUtilitiesNT.EncodeName(elementName),
                                                   atRoot);

			SpcfCollectionIteratorNT it = new SpcfCollectionIteratorNT(o);
			while (!it.EndOfList())
			{
				object entryObj = it.Next;
                // A null returned together with end of list is the iterator's end marker and not
                // an entry.
                if ((entryObj == null) && it.EndOfList()) break;
                
				// Map entries must be provided as SpcfPair instances.
                if (SpcfXmlBinderUtilitiesNT.IsSpcfPair(entryObj))
				{
					object key   = SpcfXmlBinderUtilitiesNT.GetKeyFromPair(entryObj);
                    object value = SpcfXmlBinderUtilitiesNT.GetValueFromPair(entryObj);
                    if ((key != null) && (value != null))
                    {
                        SerializeCollectionElement(writer, key, mapEntryTypes[0]);
                        SerializeCollectionElement(writer, value, mapEntryTypes[1]);
                    }
				}
				else
				{
					throw new SpcfXmlBinderException("XML Binder can only serialize types who provide an iterator of SpcfPair types");
				}
			}
			
			WriteInjectedData(writer, o);
			writer.WriteEndElement();
		}

		private void SerializeCollectionElement(SpcfXmlWriter writer, object o, SpcfClass classType)
        {            
            bool isPrimitive = SpcfXmlBinderUtilities.IsPrimitive(classType);
            string primitiveName = (isPrimitive ? SpcfXmlBinderUtilities.GetPrimitiveName(classType) : null);
            
            if (isPrimitive)
            {
                writer.WriteStartElement(SpcfXmlBinderUtilitiesNT.EncodeName(primitiveName));
                SerializePrimitive(writer, o, classType);
                writer.WriteEndElement();
            }
            else
            {
                // The declared type can be more general than the actual type of the object
                // as is the case when the Set or List holds Integer. In this case, the
                // dynamic type contains the needed info.
				SpcfClass dynamicType = SpcfClass.CreateInstance(o);
                // A plain element name is enough only when the runtime type matches a concrete
                // declared type; otherwise the element is named after the runtime type with its
                // namespace, so the reader gets the actual type.
                if (!classType.IsAbstract() && dynamicType.Equals(classType))
                {
                    dynamicType = classType;
                    writer.WriteStartElement(SpcfXmlBinderUtilitiesNT.EncodeName(classType.SimpleName));
                }
                else
                {
                    WriteStartElementWithNamespaceTypeInfo(writer, dynamicType, false);
                }

                if (!AddLink(writer, dynamicType, o, null, false) &&
					!AlreadySerialized(writer, o, dynamicType, null))
                {
					SerializeImpl(writer, o, dynamicType, false);
                }

				writer.WriteEndElement();
            }
        }

		/// <summary>
		/// Fallback for collections without a single type parameter. The element type is taken from
		/// the first non-null entry and is applied to every later entry, and the wrapper element is
		/// opened only when that first entry is found.
		/// </summary>
		private void SerializeCollectionOldStyle(SpcfXmlWriter writer, object o, SpcfClass classType,
                                                 SpcfProperty property, bool atRoot)
		{
			bool collectionStarted  = false;
            bool isPrimitive = false;
            string primitiveName = null;
            SpcfClass entryType = null;

            string elementName;
            if (property != null)
            {
                elementName = property.Name;
            }
            else
            {
                elementName = classType.SimpleName;
            }

            SpcfCollectionIteratorNT it = new SpcfCollectionIteratorNT(o);
            while (true)
            {
				object entryObj = it.Next;
                if ((entryObj == null) && it.EndOfList()) break;
                
                if (entryObj != null)
				{
					if (!collectionStarted)
                    {
                        entryType = SpcfClass.CreateInstance(entryObj.GetType());
                        isPrimitive = SpcfXmlBinderUtilities.IsPrimitive(entryType);
                        primitiveName = (isPrimitive ? SpcfXmlBinderUtilities.GetPrimitiveName(entryType) : null);

						// The declared and implementing type are not the same when the implementing
						// class is internal to another package. In this case, we need the actual
						// type in order to unmarshal correctly; otherwise we can use the declared
						// type which may be more general that the actual type (abstract)
						WriteStartElementWithNamespaceTypeInfo(writer, classType, new SpcfClass[]{entryType},
                                                               SpcfXmlBinderUtilitiesNT.EncodeName(elementName),
															   atRoot);            
                        collectionStarted = true;
                    }
                    
					if (isPrimitive)
					{
                        writer.WriteStartElement(SpcfXmlBinderUtilitiesNT.EncodeName(primitiveName));
						SerializePrimitive(writer, entryObj, entryType);
						writer.WriteEndElement();                        
					}
					else
					{
						// Each non-primitive entry is written as its own element via the property
						// overload, so the property's exclude and resolve annotations apply to
						// every entry.
						SerializeImpl(writer, entryObj, entryType, property, atRoot);                        
					}
				}
			}
			
			// No non-null entry was found, so the wrapper element was never opened and no injected
			// data is written.
			if (!collectionStarted)
			{
				// If the collection is an index, then the collection only needs to
				// be written when it has some elements. The reason for this is that
				// binding to something of type List will bond to ArrayList by default
				// in Axis when an element is missing (because the object will still get
				// created. The problem is that the side effect of passing a length
				// of zero to the index getter when it is missing. This in turn ends up
				// in an index out of bounds exception.
				if (property != null && property.PropertyType.IsAbstract())
				{
					return;
				}

				// Here the collection is unmarshalled as an empty List of type ArrayList
                writer.WriteStartElement(SpcfXmlBinderUtilitiesNT.EncodeName(elementName));
				writer.WriteEndElement();
				return;
            }
            else
            {
			    WriteInjectedData(writer, o);
			    writer.WriteEndElement();
            }
		}

        private void SerializeCollection(SpcfXmlWriter writer, object o, SpcfClass classType,
                                         SpcfProperty property, bool atRoot)
        {
            string elementName;
            if (property != null)
            {
                elementName = property.Name;
            }
            else
            {
                elementName = classType.SimpleName;
            }

			// One type parameter means a list-like collection; any other count, or null, goes to
			// the old-style path.
			SpcfClass[] mapEntryTypes = SpcfXmlBinderUtilities.GetMapTypeParameters(o);

			// Collections that are not iterable by direct implementation provide no
			// means of getting the type parameters, so their entries are treated as object.
			bool entryTypesAlwaysObject = !SpcfXmlBinderUtilitiesNT.CollectionIsIterableByDirectImplementation(classType);
			if (entryTypesAlwaysObject || (mapEntryTypes != null && mapEntryTypes.Length == 1))
			{
				if (entryTypesAlwaysObject)
				{
					mapEntryTypes = new SpcfClass[] { SpcfClass.CreateInstance(typeof(object)) };
				}

                WriteStartElementWithNamespaceTypeInfo(writer, classType, mapEntryTypes,
                                                       SpcfXmlBinderUtilitiesNT.EncodeName(elementName),
                                                       atRoot);

				SpcfCollectionIteratorNT it = new SpcfCollectionIteratorNT(o);
				while (!it.EndOfList())
				{
					object entryObj = it.Next;
					if (entryObj != null)
					{
                        SerializeCollectionElement(writer, entryObj, mapEntryTypes[0]);    
                    }
                }

                WriteInjectedData(writer, o);
                writer.WriteEndElement();
            }
            else
            {
				// attempt to fall back to the old indexing scheme for old tardy bindings
                try
                {
                    SerializeCollectionOldStyle(writer, o, classType, property, atRoot);
                }
                catch (Exception e)
                {
                    // The fallback's exception is turned into text, so the original exception is
                    // not kept as an inner exception.
                    throw new SpcfXmlBinderException("Attempted to serialize collection type that didn't provide a type parameter by querying ISpcfParameterizedType but failed: " + e.ToString());
                }
            }
        }

        /// <summary>
        /// Writes a tagged-list entry's properties straight into the list element, with no wrapper
        /// per entry; classType comes from the list's second type parameter, not from the entry's
        /// runtime type. A linked entry is written as an element of its own that carries the link.
        /// </summary>
        private void SerializeTaggedValueListElement(SpcfXmlWriter writer, object o, 
													 SpcfClass classType, 
													 SpcfClass[] paramTypes)
        {
            SpcfClass[] localTypes = new SpcfClass[] { paramTypes[0] };
			SpcfClass dynamicType = SpcfClass.CreateInstance(o);
			if (!AddLink(writer, dynamicType, o, SpcfXmlBinderUtilitiesNT.EncodeName(classType.SimpleName), null, false))
			{
				object rep;

				// A select number of Hibernate objects sometimes get serialized.
				if (o != null)
				{
					rep = GetProxyImplementation(o);
					if (rep != null) o = rep;
				}

				SpcfProperty[] properties = classType.AncestorPropertiesWithPrivateAccessor;
				foreach (SpcfProperty property in properties)
				{
					SerializeTaggedValueProperty(writer, o, property, false);
				}
				properties = classType.GetProperties(true);
				foreach (SpcfProperty property in properties)
				{
					SerializeTaggedValueProperty(writer, o, property, false);
				}
			}
        }

        private void SerializeTaggedValueList(SpcfXmlWriter writer, object o, SpcfClass classType, 
											  SpcfProperty property, bool atRoot)
        {
			string elementName;
			if (property != null)
			{
				elementName = property.Name;
			}
			else
			{
				elementName = classType.SimpleName;
			}

			SpcfClass[] paramTypes = SpcfXmlBinderUtilities.GetMapTypeParameters(o);
            if (paramTypes == null)
                throw new SpcfXmlBinderException("XML Binder can only serialize types that support ISpcfParameterizedType");

            WriteStartElementWithNamespaceTypeInfo(writer, classType, paramTypes,
                                                   SpcfXmlBinderUtilitiesNT.EncodeName(elementName),
                                                   atRoot);
            
			SpcfCollectionIteratorNT it = new SpcfCollectionIteratorNT(o);
			while (!it.EndOfList())
			{
				object entryObj = it.Next;
                if (entryObj != null)
                {
                    // paramTypes must hold at least two entries, since index 1 is read here.
                    SerializeTaggedValueListElement(writer, entryObj, paramTypes[1], paramTypes);    
                }
			}

			WriteInjectedData(writer, o);
			writer.WriteEndElement();
        }

		private void SerializePrimitive(SpcfXmlWriter writer, object o, SpcfClass classType)
		{   
			writer.WriteString(SpcfXmlConvert.ToStringValue(o, classType));
		}

		private void SerializeFixedArray(SpcfXmlWriter writer, object o, SpcfClass classType, 
											SpcfProperty property, bool atRoot)
		{
			SpcfClass entryType = SpcfXmlBinderUtilitiesNT.GetArrayElementType(classType);
			int arrayElementCount = SpcfXmlBinderUtilitiesNT.GetFixedArrayLength(o);
			if (SpcfXmlBinderUtilities.IsPrimitive(entryType))
			{
				// An array of primitives should be represented as repeated elements with
				// the same name as the collection, which makes for some awkward XML.
				string primitiveName = SpcfXmlBinderUtilities.GetPrimitiveName(entryType);
				// Example: an int[] of {3,5} becomes two sibling elements, each named with the
				// primitive name, holding 3 and 5.
				for (int i = 0; i < arrayElementCount; i++)
				{
                    writer.WriteStartElement(SpcfXmlBinderUtilitiesNT.EncodeName(primitiveName));
					SerializePrimitive(writer, SpcfXmlBinderUtilitiesNT.GetFixedArrayElementAt(o, i), entryType);
					writer.WriteEndElement();
				}
			}
			else
			{
				for (int i = 0; i < arrayElementCount; i++)
				{
					object element = SpcfXmlBinderUtilitiesNT.GetFixedArrayElementAt(o, i);
					// A null slot is left out, as a collection leaves out a null entry.
					if (element == null)
					{
						continue;
					}
					// An abstract element type cannot be built back, so each element carries its
					// own type, as a collection element does.
					if (entryType.IsAbstract())
					{
						SerializeCollectionElement(writer, element, entryType);
					}
					else
					{
						SerializeImpl(writer, element, 
							entryType, property, false);
					}
				}
			}
		}

		private string GetLink(SpcfClass classType, object obj, bool atRoot)
		{
			string link = "";
			if (mLinkResolver != null)
			{
				try
				{
					// The root gets a link only when root linking was asked for; otherwise the
					// empty string means no link.
					if (atRoot && !mLinkRoot)
					{
						return link;
					}
					link = mLinkResolver.Resolve(obj);
				}
				catch (Exception e)
				{
					throw new SpcfXmlBinderException("Client threw exception. Failed to invoke"
						+ " client ISpcfLinkResolver for type: " + classType.FullName, e);
				}
			}
			return link;		
		}

		private bool AddLink(SpcfXmlWriter writer, SpcfClass classType, object obj,
			SpcfXmlBinderResolve annotation, bool atRoot)
		{
			return AddLink(writer, classType, obj, null, annotation, atRoot);
		}

		/// <summary>
		/// Returns true when a link was found. In that case, with an elementName, a complete
		/// element is written; without one, only attributes go onto the element that is already
		/// open.
		/// </summary>
		private bool AddLink(SpcfXmlWriter writer, SpcfClass classType, object obj, 
								 string elementName, 
								 SpcfXmlBinderResolve annotation, bool atRoot)
		{	
			bool retVal = false;
			string link = GetLink(classType, obj, atRoot);
			if (link != null && link.Length > 0)
			{
				if (elementName != null)
				{
                    writer.WriteStartElement(elementName);
				}
				// An identity attribute written here takes the place of href, so one element never
				// carries both.
				if (!AlreadySerialized(writer, obj, classType, annotation))
				{
					writer.WriteAttributeString("xlink:href", link);
				}

				if (elementName != null)
				{
					writer.WriteEndElement();
				}

				retVal = true;
			}
			return retVal;
		}

		private SpcfXmlBinderResolve GetBinderResolveAnnotation(SpcfProperty property)
		{
			SpcfXmlBinderResolve annotation = null;
			if (property != null)
			{
				SpcfAnnotation propAnnotation = property.GetAnnotation(typeof(SpcfXmlBinderResolve));
				if (propAnnotation != null)
				{
					annotation = (SpcfXmlBinderResolve)propAnnotation.EncapsulatedAnnotation;
				}
			}
			return annotation;
		}

		private SpcfXmlBinderExcludeElement GetBinderExcludeAnnotation(SpcfProperty property)
		{
			SpcfXmlBinderExcludeElement annotation = null;
			if (property != null)
			{
				SpcfAnnotation propAnnotation = property.GetAnnotation(typeof(SpcfXmlBinderExcludeElement));
				if (propAnnotation != null)
				{
					annotation = (SpcfXmlBinderExcludeElement)propAnnotation.EncapsulatedAnnotation;
				}
			}
			return annotation;
		}

		/// <summary>
		/// Writes the identity attribute whenever the resolver supplies an id, even on an object's
		/// first occurrence. It returns true when the resolver reports the object as already seen,
		/// so the caller skips the body.
		/// </summary>
		private bool AlreadySerialized(SpcfXmlWriter writer, object o, 
			SpcfClass type, SpcfXmlBinderResolve annotation)
		{
			SpcfStringBuilder id = SpcfStringBuilder.CreateInstance("");
			SpcfStringBuilder nsName = SpcfStringBuilder.CreateInstance("");
			bool serialize = !mDefaultResolver.GetObjectIdentity(id, nsName, o, type, annotation);
			if (id != null && id.Length > 0)
			{
				writer.WriteAttributeString(nsName.ToString(), id.ToString());
			}
			return (!serialize);
		}

        private bool FilterProperty(SpcfProperty property)
        {
            // Properties that cannot be both read and written are skipped, because a reader could
            // not set them back.
            if (!property.CanRead() || !property.CanWrite())
            {
                return true;
            }
            
            // A getter with parameters is an indexer and has no single value to write.
            SpcfClass[] parameterTypes = property.GetGetMethod(true).ParameterTypes;
            if (parameterTypes != null && parameterTypes.Length > 0)
            {
                return true;
            }
            return false;
        }
        
		private void WriteInjectedData(SpcfXmlWriter writer, object obj)
		{
			if (mDataInjector != null)
			{
				string injectedData = null;
				try
				{
					// A failing injector is ignored and treated as supplying no data.
					injectedData = mDataInjector.GetInjectedData(obj, mDefaultResolver);
				}
				catch (Exception)
				{
				}
					
				if (injectedData != null && injectedData.Length > 0)
				{
					// Raw XML is written unchecked apart from this substring test, so the injected
					// text must be well-formed on its own.
					if (injectedData.Contains("xmlns:Spcf"))
					{
						writer.WriteRaw(injectedData);
					}
					else
					{
						throw new SpcfXmlBinderException("XML for injection did not include" 
							+ " the required namespace element");
					}
				}
			}
		}

        public virtual ISpcfObjectIdentityResolver ObjectIdentityResolver
        {
            set
            {
                mDefaultResolver.ObjectIdentityResolver = value;
            }
        }

        public virtual ISpcfXmlBinderDataInjector DataInjector
        {
            set
            {
                mDataInjector = value;
            }
        }
    }
}
