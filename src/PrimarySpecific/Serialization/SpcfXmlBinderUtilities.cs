using System;
using Intuit.Spc.Foundations.Portability;
using Intuit.Spc.Foundations.Portability.Util;
using Intuit.Spc.Foundations.Portability.Reflect;
using Intuit.Spc.Foundations.Portability.Collections;
using Intuit.Spc.Foundations.Primary.Serialization;

namespace Intuit.Spc.Foundations.PrimarySpecific.Serialization
{
	/// <summary>
	/// A set of useful methods when dealing with 
	/// SpcfXmlBinders.
	/// </summary>
	public class SpcfXmlBinderUtilities
	{
		/// <summary>
		/// Creates an object of the specified class.
		/// </summary>
		/// <param name="classType">The type of class.</param>
		/// <returns>An object that is an instance of the specified class.</returns>
		/// <exception cref="SpcfXmlBinderException">
		/// Thrown when the class does not
		/// have a public default constructor or if such
		/// an instantiation is not possible.
		/// </exception>
		public static Object CreateObject(SpcfClass classType)
		{
			Object obj = null;

			try
			{
				// Abstract types cannot be constructed, so a static factory method that takes no
				// parameters is looked up and invoked instead.
				if (classType.IsAbstract())
				{
					String CREATE_METHOD_NAME = "createInstance";

					// On non-Java platforms the factory name is capitalised to follow .NET naming,
					// and abstract generic types go to a separate generic factory.
					if (!SpcfSystem.IsJavaPlatform())
					{
						if(classType.IsGenericType())
						{
                            return SpcfXmlBinderUtilitiesNT.GenericCreateInstance(classType);
						}

						CREATE_METHOD_NAME = "CreateInstance";
					}

					// If no such method exists, whatever the lookup or invoke throws is wrapped in
					// the catch below with the class name attached.
					SpcfMethod m = classType.GetMethod(CREATE_METHOD_NAME, false, new Type[0]);

					return m.Invoke(null, new Object[0]);
				}
				else
				{
					// Calls the parameterless constructor of a concrete type.
					obj = classType.CreateInstanceOfEncapsulatedClass(new Object[0], new Type[0]);
				}
			}
			catch (Exception e)
			{
				throw new SpcfXmlBinderException("Failed to create new object for: " + classType.FullName, e);
			}

			return obj;
		}

		/// <summary>
		/// Checks if the specified type is a primitive. In this
		/// context, the primitives are considered bool, String,
		/// int, float, double, and long, calendar, and unique
		/// identifier types.
		/// </summary>
		/// <param name="classType">The peeker type to check.</param>
		/// <returns>true if the specified type is a primitive.</returns>
		public static bool IsPrimitive(SpcfClass classType)
		{
			// Extends IsPrimitiveType with calendar and unique-id types and their subclasses,
			// which are also treated as primitives.
			return IsPrimitiveType(classType) || classType.IsSameOrSubclassOf(typeof(SpcfCalendar)) || classType.IsSameOrSubclassOf(typeof(SpcfUniqueId));
		}

		/// <summary>
		/// Checks if the specified type is a primitive type.
		/// In this
		/// context, the primitives are considered bool, String,
		/// int, float, double, and long.
		/// </summary>
		/// <param name="classType">The peeker type to check.</param>
		/// <returns>true if the specified type is a primitive.</returns>
		public static bool IsPrimitiveType(SpcfClass classType)
		{
			// The type checks include enums and char even though the summary does not list them.
			return (classType.IsPrimitive() || classType.IsEnum() 
			                                || classType.Equals(typeof (int))
			                                || classType.Equals(typeof (float))
			                                || classType.Equals(typeof (double)) 
			                                || classType.Equals(typeof (long)) 
			                                || classType.Equals(typeof (short)) 
			                                || classType.Equals(typeof (byte)) 
			                                || classType.Equals(typeof (bool)) 
			                                || classType.IsSameOrSubclassOf(typeof (String)) 
			                                || classType.IsSameOrSubclassOf(typeof (char)));
		}

		/// <summary>
		/// Checks if the specified type is an array.
		/// </summary>
		/// <param name="classType">The type to check.</param>
		/// <returns>true if the specified type is an array.</returns>
		public static bool IsArray(SpcfClass classType)
		{
			return classType.IsArray();
		}

		/// <summary>
		/// Checks if the specified type is a collection.
		/// </summary>
		/// <param name="classType">The type to check.</param>
		/// <returns>true if the specified type is a collection.</returns>
		public static bool IsCollection(SpcfClass classType)
		{
			// Strings are excluded first, so string is never classed as a collection even if the
			// platform check would accept it.
			return !classType.IsSameOrSubclassOf(typeof(string)) && SpcfXmlBinderUtilitiesNT.IsCollection(classType);
		}

		/// <summary>
		/// Checks if the peeker type is a map.
		/// </summary>
		/// <param name="classType">The peeker class type to check.</param>
		/// <returns>true if the specified type is a map.</returns>
		public static bool IsMap(SpcfClass classType)
		{
			bool hasTwoTypeParams = false;
			String[] typeParameters = classType.TypeParameters;

			if (typeParameters != null)
			{
				hasTwoTypeParams = (typeParameters.Length == 2);
			}

			// A map is a collection with exactly two type parameters that is not a tagged list; a
			// null TypeParameters array counts as not a map.
			return IsCollection(classType) && hasTwoTypeParams && !IsTaggedList(classType);
		}

		/// <summary>
		/// Checks if the specified type is a tagged list.
		/// </summary>
		/// <param name="classType">The type to check.</param>
		/// <returns>true if the specified type is a tagged list.</returns>
		public static bool IsTaggedList(SpcfClass classType)
		{
			return SpcfXmlBinderUtilitiesNT.IsTaggedList(classType);
		}

		/// <summary>
		/// Checks if a URI is valid.
		/// </summary>
		/// <param name="uri">The URI to check.</param>
		/// <returns>true if the URI is valid.</returns>
		public static bool IsValidUri(String uri)
		{
			// Only null and the empty string are rejected; the format of the URI is not checked.
			return (uri != null && uri.Length > 0);
		}

		/// <summary>
		/// Gets the name used to specify a primitive in an
		/// XML file. The name for most primitives is simply the
		/// lower case name of the primitive.
		/// </summary>
		/// <param name="primitiveType">The type of primitive to get the name of.</param>
		/// <returns>The name used to specify the primitive in an XML file.</returns>
		/// <exception cref="SpcfIllegalArgumentException">
		/// Thrown when the type is not a primitive.
		/// </exception>
		public static String GetPrimitiveName(SpcfClass primitiveType)
		{
			if (primitiveType.Equals(typeof(String)))
			{
				return "string";
			}

			if (primitiveType.Equals(typeof(int)))
			{
				return "int";
			}

			if (primitiveType.Equals(typeof(short)))
			{
				return "short";
			}

			if (primitiveType.Equals(typeof(long)))
			{
				return "long";
			}

			if (primitiveType.Equals(typeof(float)))
			{
				return "float";
			}

			if (primitiveType.Equals(typeof(double)))
			{
				return "double";
			}

			if (primitiveType.Equals(typeof(byte)))
			{
				return "byte";
			}

			if (primitiveType.Equals(typeof(bool)))
			{
				return "bool";
			}

			if (primitiveType.Equals(typeof(char)))
			{
				return "char";
			}

			// Calendar, unique-id, enum and the other primitive types are named after their class.
			if (IsPrimitive(primitiveType))
			{
				return primitiveType.SimpleName;
			}

			throw new SpcfIllegalArgumentException("No primitive name found for type: " + primitiveType.ToString());
		}
		
		/// <summary>
		/// Examines the element/qName and uri attribute from an Element
		/// and retrieves the class specific components of it.
		/// </summary>
		/// <param name="nsResolver">The namespace resolver to use.</param>
		/// <param name="uri">The uri to use.</param>
		/// <param name="qName">The element name to use.</param>
		/// <param name="elementTypes">The possible types.</param>
		/// <returns>A class parsed from the uri and qName.</returns>
		public static SpcfClass GetClassAndElementParametersFromUri(ISpcfXmlNamespaceResolver nsResolver,
			String uri, String qName, SpcfArrayList<SpcfClass> elementTypes)
		{
			SpcfClass resolvedClass = null;
			
			try
			{				
				String prefix = "";
				
				// The prefix is the text before the first colon, so "ns:Item" gives "ns". A name
				// with no colon gives an empty prefix, and the lookup then relies on the uri
				// alone.
				if(qName != null && qName.Length > 0 && qName.Contains(":"))
				{
					prefix = qName.Substring(0, qName.IndexOf(":"));
				}
				
				resolvedClass = nsResolver.Resolve(
					new SpcfXmlNamespace(prefix, uri), elementTypes);
			}
			catch(SpcfXmlBinderException)
			{ throw; }			
			catch(Exception e)
			{
				// A null nsResolver also ends up here, wrapped as a resolution failure.
				throw new SpcfXmlBinderException("Unexpected failure" 
				    + " resolving class to namespace for type: " + uri, e);
			}
			return resolvedClass; 
		}
		
		/// <summary>
		/// Gets the map type parameters.
		/// </summary>
		/// <param name="o">The Object to use.</param>
		/// <returns>An array of SpcfClasses contained in the object as type parameters.</returns>
		public static SpcfClass[] GetMapTypeParameters(object o)
		{
			if(o is ISpcfParameterizedType)
			{		
				ISpcfParameterizedType pType = (ISpcfParameterizedType)o;
				
				return pType.TypeParams;
			}
			
			// Null means the object does not implement ISpcfParameterizedType; it does not mean
			// the type list is empty.
			return null;
		}
	}
}
