/*
 * Reflection helpers the XML binder uses to build and fill arrays, enums, maps, collections and
 * tagged value lists from deserialized data, always working on the .NET Type wrapped in each
 * SpcfClass. Type tests such as IsCollection, IsTaggedList and IsSpcfPair decide which path a
 * value takes. The AddItems methods then push items that are already deserialized into a container
 * that already exists. They try a strongly typed Add, then a non-generic interface, then a
 * reflected Add, in that order. Every failure inside the AddItems methods is rewrapped as an
 * SpcfXmlBinderException naming the target type, so callers only have to catch that one type.
 */
using System;
using System.Reflection;
using System.Collections;
using Intuit.Spc.Foundations.Portability;
using Intuit.Spc.Foundations.Portability.Reflect;
using Intuit.Spc.Foundations.Portability.Collections;
using Intuit.Spc.Foundations.Primary.Serialization;

namespace Intuit.Spc.Foundations.PrimarySpecific.Serialization
{
	/// <summary>
	/// All members are static and share no state, so they can be called in any order.
	/// </summary>
	public class SpcfXmlBinderUtilitiesNT
	{
		/// <summary>
		/// Will calculate the class type of the element of an array.
		/// </summary>
		/// <param name="arrayClassType"></param>
		/// <returns>the element's class type.</returns>
		public static SpcfClass GetArrayElementType(SpcfClass arrayClassType)
		{
			// GetElementType gives the element type, such as int for int[], and gives null for a
			// type that is not an array, pointer or by-reference type.
			Type type = arrayClassType.EncapsulatedType;
			return SpcfClass.CreateInstance(type.GetElementType());
		}

		public static int GetFixedArrayLength(object fixedArrayObject) 
		{ 
			// Only dimension 0 is read, so for a multi-dimensional array this is the length of the
			// first dimension; an argument that is not an Array throws InvalidCastException on the
			// cast.
			return ((Array)fixedArrayObject).GetLength(0);
		}

		public static object GetFixedArrayElementAt(object fixedArrayObject, int index)
		{
			// A single index is passed, so the argument must be a one-dimensional Array.
			return ((Array)fixedArrayObject).GetValue(index);
		}

		/// <summary>
		/// Faults if item is not of valid type.
		/// </summary>
		/// <param name="fixedArrayObject"></param>
		/// <param name="index"></param>
		/// <param name="element"></param>
		public static void SetFixedArrayElementAt(object fixedArrayObject, int index, object element)
		{
			((Array)fixedArrayObject).SetValue(element, index);
		}

		public static object CreateFixedArray(SpcfClass elementType, int numItems)
		{
			// Creates a zero-based, one-dimensional array of numItems default values (null or
			// zero) that SetFixedArrayElementAt then fills; a negative numItems throws.
			return Array.CreateInstance(elementType.EncapsulatedType, numItems);
		}

		public static object GetEnumValueOf(SpcfClass enumType, string fromObj)
		{
            // Enum.Parse is case-sensitive here, accepts a comma-separated list of names for flag
            // enums, and throws ArgumentException for an unknown name.
            return Enum.Parse(enumType.EncapsulatedType, fromObj);
		}

		public static bool CollectionIsIterableByDirectImplementation(SpcfClass classType) 
		{
			// Only checks whether the wrapped type implements the non-generic IEnumerable;
			// SpcfXmlCollectionChildState uses this to decide whether type parameters must be
			// attached to the instance it creates.
			return typeof(IEnumerable).IsAssignableFrom(classType.EncapsulatedType);
		}

		public static bool IsCollection(SpcfClass classType)
		{
			// Any type that implements IEnumerable counts as a collection at once; other types
			// fall through to the Iterator property check.
			bool isCollection = typeof(IEnumerable).IsAssignableFrom(classType.EncapsulatedType);

			if (!isCollection)
			{
				try
				{
					// Duck-typed test: a readable Iterator property whose getter returns an
					// IEnumerator also marks the type as a collection.
					SpcfProperty iteratorProperty = classType.GetProperty("Iterator");
					if (iteratorProperty.CanRead())
					{
						SpcfMethod theMethod = iteratorProperty.GetGetMethod(false);
						if (typeof(IEnumerator).IsAssignableFrom(theMethod.ReturnType.EncapsulatedType))
						{
							isCollection = true;
						}
					}
				}
				catch (SpcfClassNoSuchMethodException)
				{
					// A missing Iterator on an interface does not settle the answer: its inherited
					// interfaces are searched recursively, and one collection interface is enough.
					if (classType.IsInterface())
					{
						SpcfClass[] interfaces = classType.Interfaces;

						foreach (SpcfClass currentType in interfaces)
						{
							if (IsCollection(currentType))
							{
								isCollection = true;
								break;
							}
						}
					}
				}
			}

			// Tagged lists are excluded even when they are enumerable, because they are filled
			// through AddItemsToTaggedList instead.
			return isCollection && !SpcfXmlBinderUtilities.IsTaggedList(classType);
		}

		/// <summary>
		/// Adds every key/value pair to mapObject through the first path that fits: the generic Add
		/// of an SpcfMap whose type arguments match the object's own, then IDictionary.Add, then a
		/// reflected Add(key, value) looked up with the two parameter types. The outer catch wraps
		/// every exception once more, including the binder's own, so the specific cause sits in the
		/// inner exception.
		/// </summary>
		public static void AddItemsToMap(
            object mapObject, 
            SpcfArrayList<SpcfPair<object,object>> pairs,
            SpcfClass keyTypeParameterType,
            SpcfClass valueTypeParameterType)
		{
			try
			{        
                // Techinically a map may only be a Set and not have the Add method.
                
                // NOTE: We assume 'add' will always be the appropriate method name for maps.
                // First we try to use the map objects strongly bound.
                if (mapObject.GetType().IsGenericType)
                {
                    // Closes SpcfMap<,> over the object's own generic arguments; for example, an
                    // object typed <string,int> gives SpcfMap<string,int>. If the object does not
                    // have exactly two generic arguments, MakeGenericType throws and the outer
                    // catch wraps the error.
                    Type spcfMapClassType = typeof(SpcfMap<,>).MakeGenericType(mapObject.GetType().GetGenericArguments());
                    // If we assume the map object is a typed map, we can use that.
                    if (spcfMapClassType.IsAssignableFrom(mapObject.GetType()))
                    {
                        // Add is looked up with the object's own generic arguments, and one
                        // parameter array is reused for every pair, refilled with that pair's key
                        // and value.
                        MethodInfo theMethod = mapObject.GetType().GetMethod("Add", mapObject.GetType().GetGenericArguments());
                        object[] parameters = new object[2];
                        foreach (SpcfPair<object, object> pair in pairs)
                        {
                            parameters[0] = pair.KeyItem;
                            parameters[1] = pair.ValueItem;
                            theMethod.Invoke(mapObject, parameters);
                        }
                    }
                    // we use the interface directly on the object
                    else if (SpcfClass.AreAssignable(typeof(IDictionary), mapObject.GetType()))
                    {
                        IDictionary dictionary = (IDictionary)(mapObject);
                        foreach (SpcfPair<object, object> pair in pairs)
                        {
                            // IDictionary.Add throws on a duplicate key, and the outer catch turns
                            // that into a binder exception.
                            dictionary.Add(pair.KeyItem, pair.ValueItem);
                        }
                    }
                    // we asume the map object is standard and use invoke.
                    else
                    {
                        SpcfClass mapClassType = SpcfClass.CreateInstance(mapObject.GetType());
                        SpcfMethod addMethod = null;
                        try
                        {
                            // Last resort for generic types that are neither an SpcfMap nor an
                            // IDictionary: the Add overload must take exactly the declared key and
                            // value types.
                            addMethod = mapClassType.GetMethod("Add", new Type[] { keyTypeParameterType.EncapsulatedType, valueTypeParameterType.EncapsulatedType });
                        }
                        catch (SpcfClassNoSuchMethodException ex)
                        {
                            throw new SpcfXmlBinderException("Object is not a map or does not provide a public 'add' method: " + mapClassType.FullName, ex);
                        }
                        try
                        {
                            object[] parameters = new object[2];
                            foreach (SpcfPair<object, object> pair in pairs)
                            {
                                parameters[0] = pair.KeyItem;
                                parameters[1] = pair.ValueItem;
                                addMethod.Invoke(mapObject, parameters);
                            }
                        }
                        catch (SpcfIllegalArgumentException ex)
                        {
                            throw new SpcfXmlBinderException("Failed to invoke 'add' into " +
                                "non-standard map of classType: " + mapClassType.FullName, ex);
                        }
                    }
                }
                // Without generics simply use the interface.
                else if (SpcfClass.AreAssignable(typeof(IDictionary), mapObject.GetType()))
                {
                    // A non-generic map can only be filled through IDictionary; any other
                    // non-generic type is rejected below.
                    IDictionary dictionary = (IDictionary)(mapObject);
                    foreach (SpcfPair<object, object> pair in pairs)
                    {
                        dictionary.Add(pair.KeyItem, pair.ValueItem);
                    }
                }
                // If all above fails then the map type is unsupported.
                else
                {
                    throw new SpcfXmlBinderException("Unsupported collection type" +
                        ": " + mapObject.GetType().FullName);
                }
			}
			catch (Exception ex)
			{
				throw new SpcfXmlBinderException("Failed to add deserialized items into map: " + mapObject.GetType().FullName, ex);
			}
		}

		/// <summary>
		/// Builds one tagged value object for each SubstituteTaggedValueRepresentation and adds it
		/// to the list through a one-parameter Add that is found by name. The set_Value and
		/// set_DefaultValue entries found by the scan are the setter accessors of the Value and
		/// DefaultValue properties.
		/// </summary>
		public static void AddItemsToTaggedList(
			object taggedListObject, 
			SpcfArrayList<SubstituteTaggedValueRepresentation> taggedValuesToAdd,
			SpcfClass taggedValueClassType)
		{
			try
			{
				SpcfClass taggedListClassType = SpcfClass.CreateInstance(taggedListObject.GetType());
				SpcfMethod addMethodUntyped = null;
				SpcfMethod[] listMethods = taggedListClassType.Methods;
				foreach (SpcfMethod listMethod in listMethods)
				{
					// If there are several one-parameter Add overloads, the last one enumerated
					// wins.
					if (listMethod.Name.Equals("Add") && listMethod.ParameterTypes.Length == 1)
					{
						addMethodUntyped = listMethod;
					}
				}
				SpcfMethod setValueMethod = null;
				SpcfMethod addTagMethod = null;
				SpcfMethod setDefaultMethod = null;
				SpcfMethod[] taggedValueMethods = taggedValueClassType.Methods;
				foreach (SpcfMethod taggedValueMethod in taggedValueMethods)
				{
                    if (taggedValueMethod.Name.Equals("set_Value"))
					{
						setValueMethod = taggedValueMethod;
					}
					else if (taggedValueMethod.Name.Equals("AddTag"))
					{
						addTagMethod = taggedValueMethod;
					}
					else if (taggedValueMethod.Name.Equals("set_DefaultValue"))
					{
						setDefaultMethod = taggedValueMethod;
					}
				}

				// All three members are required, and the check runs before the loop, so no tagged
				// value is built when any of them is missing.
				if (setValueMethod == null ||
					addTagMethod == null ||
					setDefaultMethod == null)
				{
					throw new SpcfXmlBinderException(
						"Object is not a tagged value or does not provide appropriate methods: " + taggedValueClassType.FullName);
				}

				object currentTaggedValue;
				object[] parameters;
				try
				{
					parameters = new object[1];
					foreach (SubstituteTaggedValueRepresentation current in taggedValuesToAdd)
					{
						// For each item the order is: create the object, set Value, add each tag,
						// set DefaultValue, apply the extra properties, then add the object to the
						// list.
						currentTaggedValue = SpcfXmlBinderUtilities.CreateObject(taggedValueClassType);
						parameters[0] = current.ValueObject;
						setValueMethod.Invoke(currentTaggedValue, parameters);
						// Tags arrive as one comma-separated string; for example, "a,b" calls
						// AddTag twice, with "a" and then "b". Spaces are not trimmed, and an
						// empty string still gives one empty tag.
						String[] tagsArray = current.Tags.Split(',');
						foreach (String tag in tagsArray)
						{
							parameters[0] = tag;
							addTagMethod.Invoke(currentTaggedValue, parameters);
						}
						parameters[0] = current.Default;
						setDefaultMethod.Invoke(currentTaggedValue, parameters);


						// so now, call the methods
						foreach (SpcfPair<string, object> pair in current.SubclassedPropertyMap)
						{
							// Each key in SubclassedPropertyMap names a property of the tagged
							// value type; for example, the key "Label" invokes every method named
							// set_Label with the entry's value. A key with no matching setter is
							// silently skipped.
							string setMethodName = "set_" + pair.KeyItem;
							foreach (SpcfMethod taggedValueMethod in taggedValueMethods)
							{
								if (taggedValueMethod.Name.Equals(setMethodName))
								{
									parameters[0] = pair.ValueItem;
									taggedValueMethod.Invoke(currentTaggedValue, parameters);
								}
							}
						}

						parameters[0] = currentTaggedValue;
						// The parameter array is reused, so it is overwritten with the finished
						// tagged value just before the list's Add is called.
						addMethodUntyped.Invoke(taggedListObject, parameters);
					}
				}
				catch (SpcfIllegalArgumentException ex)
				{
					throw new SpcfXmlBinderException("Failed to invoke set method in tagged value of classType: " + taggedValueClassType.FullName, ex);
				}
			}
			catch (Exception ex)
			{
				throw new SpcfXmlBinderException("Failed to add deserialized items into taggged value list: " + taggedListObject.GetType().Name, ex);
			}
		}

		/// <summary>
		/// Uses the same three-step choice as AddItemsToMap, but for single items:
		/// SpcfCollection&lt;T&gt;.Add, then IList.Add, then a reflected Add that takes itemType.
		/// Items are added in the order collectionFromObject enumerates them.
		/// </summary>
		public static void AddItemsToCollection(
			object collectionToObject, 
			SpcfCollection<object> collectionFromObject,
			SpcfClass itemType)
		{
			try
			{
                // Techinically a collection may only be a Set and not have the 'get' method.
                // NOTE: We assume 'add' will always be the appropriate method name for collections.
                // First we try to use the collection objects strongly bound.
                if (collectionToObject.GetType().IsGenericType)
                {
                    // SpcfCollection<> takes one type argument, so a target type with a different
                    // number of generic arguments makes MakeGenericType throw, and the outer catch
                    // wraps the error.
                    Type spcfCollectionClassType = typeof(SpcfCollection<>).MakeGenericType(collectionToObject.GetType().GetGenericArguments());
                    // If we assume the collection object is a typed collection, we can use that.
                    if (spcfCollectionClassType.IsAssignableFrom(collectionToObject.GetType()))
                    {
                        MethodInfo theMethod = collectionToObject.GetType().GetMethod("Add", collectionToObject.GetType().GetGenericArguments());
                        object[] parameters = new object[1];
                        foreach (object thisObject in collectionFromObject)
                        {
                            parameters[0] = thisObject;
                            theMethod.Invoke(collectionToObject, parameters);
                        }
                    }
                    // we use the interface directly on the object
                    else if (SpcfClass.AreAssignable(typeof(IList), collectionToObject.GetType()))
                    {
                        IList list = (IList)(collectionToObject);
                        foreach (object thisObject in collectionFromObject)
                        {
                            list.Add(thisObject);
                        }
                    }
                    // we asume the collection object is standard and use invoke.
                    else
                    {
                        SpcfClass collectionClassType = SpcfClass.CreateInstance(collectionToObject.GetType());
                        SpcfMethod addMethodTyped = null;
                        try
                        {
                            // The reflected Add must take exactly the type wrapped by itemType.
                            addMethodTyped = collectionClassType.GetMethod("Add", new Type[] { itemType.EncapsulatedType });
                        }
                        catch (SpcfClassNoSuchMethodException ex)
                        {
                            throw new SpcfXmlBinderException("Object is not a collection or does not provide a public 'add' method: " + collectionClassType.FullName, ex);
                        }
                        try
                        {
                            object[] parameters = new object[1];
                            foreach (object thisObject in collectionFromObject)
                            {
                                parameters[0] = thisObject;
                                addMethodTyped.Invoke(collectionToObject, parameters);
                            }
                        }
                        catch (SpcfIllegalArgumentException ex)
                        {
                            throw new SpcfXmlBinderException("Failed to invoke 'add' into " +
                                "non-standard collection of classType: " + collectionClassType.FullName, ex);
                        }
                    }
                }
                // Without generics simply use the interface.
                else if (SpcfClass.AreAssignable(typeof(IList), collectionToObject.GetType()))
                {
                    // A non-generic collection can only be filled through IList.
                    IList list = (IList)(collectionToObject);
                    foreach (object thisObject in collectionFromObject)
                    {
                        list.Add(thisObject);
                    }
                }
                // If all above fails then the collection type is unsupported.
                else
                {
                    throw new SpcfXmlBinderException("Unsupported collection type" +
                        ": " + collectionToObject.GetType().FullName);
                }
            }
            catch (Exception ex)
			{
				throw new SpcfXmlBinderException("Failed to add deserialized items into collection: " + collectionToObject.GetType().FullName, ex);
			}
		}

		/// <summary>
		/// Invokes a public static, parameterless CreateInstance declared on the type, closed over
		/// the type's own generic arguments; for example, for Foo&lt;int&gt; it calls
		/// CreateInstance&lt;int&gt;(). That method must be a generic method definition with as
		/// many type parameters as the type has generic arguments, or MakeGenericMethod throws.
		/// </summary>
		public static object GenericCreateInstance(SpcfClass classType)
		{
			Type type = classType.EncapsulatedType;
			// The empty type array limits the lookup to the parameterless overload; null means no
			// such public method exists.
			MethodInfo theMethodNotGeneric = type.GetMethod("CreateInstance", new Type[0]);
			if (theMethodNotGeneric == null)
			{
				throw new SpcfXmlBinderException(
					"Abstract types must provide a public static createInstance method used to create an instance.");
			}
			MethodInfo theMethod = theMethodNotGeneric.MakeGenericMethod(type.GetGenericArguments());
			return theMethod.Invoke(null, new object[0]);
		}

		public static string EncodeName(string name)
		{
			// Backticks in generic type names are not legal in XML names, so each one is swapped
			// for a marker string; for example, List`1 becomes List_0x60_1, and DecodeName
			// reverses the swap.
			return name.Replace("`", "_0x60_");
		}

		public static string DecodeName(string name)
		{
			return name.Replace("_0x60_", "`");
		}

		public static bool HasGenericParameters(SpcfClass classType)
		{
			// True for open generic types such as List<>, or types built from unbound parameters,
			// which cannot be instantiated.
			return classType.EncapsulatedType.ContainsGenericParameters;
		}

		public static bool IsSpcfPair(object item)
		{
			if (item == null)
			{
				return false;
			}
			// A cheap filter before building SpcfPair<,>: only a type with exactly two generic
			// arguments can match, and a non-generic type has none.
			if (item.GetType().GetGenericArguments().Length != 2)
			{
				return false;
			}
			// Accepts the item only if it is, or derives from, SpcfPair closed over the item's own
			// two arguments; for example, an SpcfPair<string,int> matches SpcfPair<string,int>.
			Type spcfPairType = typeof(SpcfPair<,>).MakeGenericType(item.GetType().GetGenericArguments());
			return spcfPairType.IsAssignableFrom(item.GetType());
		}

		public static object GetKeyFromPair(object item)
		{
			if (item == null)
			{
				return null;
			}
			if (IsSpcfPair(item))
			{
                // The key is read through reflection because the pair's type arguments are only
                // known at run time. Null items, non-pair items and pairs whose key is null all
                // give null, so a caller cannot tell these cases apart.
                PropertyInfo keyProperty = item.GetType().GetProperty("KeyItem");
                MethodInfo keyMethod = keyProperty.GetGetMethod();
				return keyMethod.Invoke(item, null);
			}
			return null;
		}

		public static object GetValueFromPair(object item)
		{
			if (item == null)
			{
				return null;
			}
			if (IsSpcfPair(item))
			{
                // Reads ValueItem through the same reflective path as GetKeyFromPair, with the
                // same null results.
                PropertyInfo valueProperty = item.GetType().GetProperty("ValueItem");
                MethodInfo valueMethod = valueProperty.GetGetMethod();
				return valueMethod.Invoke(item, null);
			}
			return null;
		}

		public static bool IsTaggedList(SpcfClass classType)
		{
			// Matches on a substring of each interface's simple name, so any interface whose
			// simple name contains ISpcfTaggedValueDataList counts.
			SpcfClass[] interfaces = classType.Interfaces;

			foreach (SpcfClass interfaze in interfaces)
			{
				if (interfaze.SimpleName.Contains("ISpcfTaggedValueDataList"))
				{
					return true;
				}
			}
			return false;
		}
	}
}
