/*
 * Maps class types to xml namespaces and back, so that deserialization can rebuild a class from an
 * element's namespace uri. The uri format depends on the platform. On Java the uri holds the class
 * name followed by encoded generic parameter names, which EncodeClassNameToUri writes and
 * DecodeClassNameFromUri and DecodeGenericParametersFromUri split again. On .NET the uri is the
 * assembly qualified type name, and generic parameters come from the subclass's
 * GetGenericParametersFromClass. The prefix is always "ns" plus the simple class name, and every
 * class load goes through LoadClass, so any load failure reaches callers as
 * SpcfXmlBinderException.
 */
using System;
using Intuit.Spc.Foundations.Primary.Serialization;
using Intuit.Spc.Foundations.Portability;
using Intuit.Spc.Foundations.Portability.Collections;
using Intuit.Spc.Foundations.Portability.Reflect;

namespace Intuit.Spc.Foundations.Primary.Serialization
{
	/// <summary>
	///  Default class type and xml namespace resolver
	/// </summary>
	public abstract class SpcfXmlDefaultNamespaceResolver : ISpcfXmlNamespaceResolver
	{

	  /// <summary>
	  /// Creates a default xml namespace resolver
	  /// </summary>
	  public static SpcfXmlDefaultNamespaceResolver CreateInstance()
	  {
		// The concrete subclass is whatever the factory returned by SpcfXmlBinderFactory.Instance
		// builds; SpcfXmlBinderFactoryImpl builds SpcfXmlDefaultNamespaceResolverImpl.
		return SpcfXmlBinderFactory.Instance.CreateDefaultNamespaceResolver();
	  }

	  /// <summary>
	  /// Resolves a class type from the specified xml namespace
	  /// </summary>
	  /// <param name="xmlNamespace"> xml namespace containing serialization info </param>
	  /// <returns> class type instance </returns>
	  public virtual SpcfClass Resolve(SpcfXmlNamespace xmlNamespace)
	  {
		// Passing null skips collecting generic parameters, so only the class is resolved.
		return Resolve(xmlNamespace, null);
	  }

	  /// <summary>
	  /// Retrieves the collection of generic parameters embedded in the uri of the xml namespace
	  /// and loads these generic classes in the specified availableGenericParameters
	  /// </summary>
	  /// <param name="xmlNamespace"> xml namespace containing serialization info </param>
	  /// <param name="availableGenericParameters"> list that receives the generic parameter classes </param>
	  /// <returns> class type instance </returns>
	  public virtual SpcfClass Resolve(SpcfXmlNamespace xmlNamespace, SpcfArrayList<SpcfClass> availableGenericParameters)
	  {

		SpcfClass classType = null;

		// The platform picks how the uri is read, and it must match how Resolve(SpcfClass,
		// SpcfClass[]) wrote it on the same platform.
		if (SpcfSystem.IsJavaPlatform())
		{
		  // Java platform
		  // The namespace uri contains the encoded generic type URL
		  String decodedClassName = DecodeClassNameFromUri(xmlNamespace.Uri);
		  // For the uri "a.B`2[[c.D], [e.F]]", the decoded name is "a.B", so the generic class
		  // itself is loaded, not a closed type.
		  classType = LoadClass(decodedClassName);
		  if (availableGenericParameters != null)
		  {
			String uri = xmlNamespace.Uri;
			// The same uri is parsed a second time for the parameter names, and each name is
			// loaded in order, so an unloadable parameter throws here.
			availableGenericParameters.AddAll(GetGenericParametersFromUri(uri));
		  }
		}
		else
		{
		  // .NET platform
		  // The namespace uri contains the assembly qualified type name.
		  classType = LoadClass(xmlNamespace.Uri);
		  if (availableGenericParameters != null)
		  {
			// On .NET the parameters are read from the loaded type, because the assembly qualified
			// name already encodes them.
			availableGenericParameters.AddAll(GetGenericParametersFromClass(classType));
		  }
		}

		return classType;
	  }

	  /// <summary>
	  /// Resolves an xml namespace from the specified class type
	  /// </summary>
	  /// <param name="classType"> class type instance </param>
	  /// <returns> xml namespace instance </returns>
	  public virtual SpcfXmlNamespace Resolve(SpcfClass classType)
	  {
		return Resolve(classType, null);
	  }

	  /// <summary>
	  /// Resolves an xml namespace from the specified class type and generic parameters
	  /// </summary>
	  /// <param name="classType"> class type instance </param>
	  /// <param name="genericParameters"> array of generic parameters </param>
	  /// <returns> xml namespace instance </returns>
	  public virtual SpcfXmlNamespace Resolve(SpcfClass classType, SpcfClass[] genericParameters)
	  {
		if (SpcfSystem.IsJavaPlatform())
		{
		  String uri = EncodeClassNameToUri(classType, genericParameters);
		  // A class whose simple name is "B" gets the prefix "nsB"; the uri carries the full name
		  // and any parameters.
		  return new SpcfXmlNamespace("ns" + classType.SimpleName, uri);
		}
		// The prefix never begins with "Spcf": an xmlns:Spcf declaration marks injected data.
		return new SpcfXmlNamespace("ns" + classType.SimpleName, SpcfClass.GetTypeAssemblyQualifiedName(classType.EncapsulatedType));
	  }

	  /// <summary>
	  /// Derives generic parameters from a given ClassType
	  /// </summary>
	  public abstract SpcfArrayList<SpcfClass> GetGenericParametersFromClass(SpcfClass classType);

	  /// <summary>
	  /// Retrieves the collection of generic parameters embedded in the uri of the xml namespace
	  /// </summary>
	  /// <param name="classTypeName"> encoded uri string </param>
	  /// <returns> list of generic class types </returns>
	  private SpcfArrayList<SpcfClass> GetGenericParametersFromUri(String classTypeName)
	  {

		// The list is created empty; if the uri has no "[" it comes back empty.
		SpcfArrayList<SpcfClass> genericParams = SpcfArrayList<object>.CreateInstance<SpcfClass>();
		String[] genericTypeNames = DecodeGenericParametersFromUri(classTypeName);
		foreach (String genericTypeName in genericTypeNames)
		{
		  // Order follows the uri, which follows the genericParameters array given when encoding.
		  genericParams.Add(LoadClass(genericTypeName));
		}
		return genericParams;
	  }

	  /// <summary>
	  /// Loads the specified class, handles the prase error
	  /// </summary>
	  /// <param name="className"> fully-qualified class name </param>
	  /// <returns> loaded class </returns>
	  private SpcfClass LoadClass(String className)
	  {

		try
		{
		  Type type = SpcfClass.GetType("", className, true);
		  return SpcfClass.CreateInstance(type);
		}
		catch (Exception e)
		{
		  // Any failure, including one from CreateInstance, is rethrown as a single exception type
		  // with the original as the inner exception and the name that failed in the message.
		  throw new SpcfXmlBinderException("Failed to load class: " + className, e);
		}
	  }

	  /// <summary>
	  /// Encodes the class type and generic type names into a uri
	  /// </summary>
	  /// <param name="classType"> class type instance </param>
	  /// <param name="genericParameters"> array of generic parameters </param>
	  /// <returns> encoded/URLized string </returns>
	  private String EncodeClassNameToUri(SpcfClass classType, SpcfClass[] genericParameters)
	  {

		// Worked example: "a.B" with parameters c.D and e.F becomes "a.B`2[[c.D], [e.F]]"; with
		// null or an empty array it stays "a.B".
		SpcfStringBuilder buffer = SpcfStringBuilder.CreateInstance(classType.FullName);
		if (genericParameters != null)
		{
		  bool first = true;
		  foreach (SpcfClass genericParameter in genericParameters)
		  {
			if (first == false)
			{
			  buffer.Append(", ");
			}
			else
			{
			  // The backtick, the parameter count and the outer "[" are written only before the
			  // first parameter.
			  buffer.Append("`");
			  buffer.Append(genericParameters.Length);
			  buffer.Append("[");
			  first = false;
			}
			buffer.Append("[");
			buffer.Append(genericParameter.FullName);
			buffer.Append("]");
		  }
		  // The closing outer bracket is added only if an opening one was written, so an empty
		  // array leaves the bare class name.
		  if (genericParameters.Length > 0)
		  {
			buffer.Append("]");
		  }
		}
		return buffer.ToString();
	  }

	  /// <summary>
	  /// Decodes the class type name embedded in the namespace uri
	  /// </summary>
	  /// <param name="uri"> encoded uri string </param>
	  /// <returns> decoded qualified class name </returns>
	  private String DecodeClassNameFromUri(String uri)
	  {

		String qualifiedClassName = uri;

		// Get the class type from the uri
		int genericStartIndex = uri.IndexOf("[[");
		// Get class name from encoded uri string
		if (genericStartIndex >= 0)
		{
		  String typeStr = uri.Substring(0, genericStartIndex);
		  // Everything from the last backtick on is cut, so "a.B`2" gives "a.B"; without a
		  // backtick the whole uri is kept.
		  int typeStrLength = typeStr.LastIndexOf("`");
		  if (typeStrLength >= 0)
		  {
			qualifiedClassName = typeStr.Substring(0, typeStrLength);
		  }
		}

		return qualifiedClassName;
	  }

	  /// <summary>
	  /// Decodes the generic parameter names embedded in the namespace uri
	  /// </summary>
	  /// <param name="uri"> encoded uri string </param>
	  /// <returns> array of generic parameter names </returns>
	  private String[] DecodeGenericParametersFromUri(String uri)
	  {

		SpcfArrayList<String> genericParameterNames = SpcfArrayList<object>.CreateInstance<String>();
		// The scan starts at the first "[", which in an encoded uri is the outer bracket.
		int genericStartIndex = uri.IndexOf("[");

		// Get generics from encoded uri string
		if (genericStartIndex >= 0)
		{
		  SpcfStringBuilder buffer = SpcfStringBuilder.CreateInstance();
		  while (genericStartIndex < uri.Length)
		  {
			// The index is advanced before reading, so the "[" found by IndexOf is never itself
			// read. For "a.B`2[[c.D], [e.F]]" this yields "c.D" and then "e.F".
			char currChar = uri[++genericStartIndex];
			switch (currChar)
			{
			  case ']': // ']'
				// A "]" ends one name; the buffer is cleared so the next name starts empty.
				genericParameterNames.Add(buffer.ToString());
				buffer.Length = 0;
				// Skips the ", " separator up to the next "["; after the last name this reaches
				// the end of the uri, which also ends the outer loop.
				while ((++genericStartIndex) < uri.Length)
				{
				  if (uri[genericStartIndex] == '[')
				  {
					break;
				  }
				}
				break;
			  // Opening brackets are dropped and never become part of a name.
			  case '[': // '['
				break;
			  default :
				buffer.Append(currChar);
				break;
			}
		  }
		}
		return genericParameterNames.ToArray(new String [genericParameterNames.Size]);
	  }

	}
}
