/*
 * Holds a prefix and uri pair that the namespace resolver maps to and from class types. Both
 * values stay mutable through the properties and are stored without any checks.
 */
using System;

namespace Intuit.Spc.Foundations.Primary.Serialization
{

	/// <summary>
	/// XML namespace
	/// </summary>
	public class SpcfXmlNamespace
	{

	  /// <summary>
	  /// Prefix
	  /// </summary>
	  private String mPrefix;

	  /// <summary>
	  /// URI
	  /// </summary>
	  private String mUri;

	  /// <summary>
	  /// Create an instance of SpcfXmlNamespace
	  /// </summary>
	  public SpcfXmlNamespace() : this("", "")
	  {
	  }

	  /// <summary>
	  /// Create an instance of SpcfXmlNamespace
	  /// </summary>
	  /// <param name="prefix"> prefix </param>
	  /// <param name="uri"> uri </param>
	  public SpcfXmlNamespace(String prefix, String uri)
	  {
		// Values are kept exactly as given, null included; the parameterless constructor passes
		// empty strings instead.
		mPrefix = prefix;
		mUri = uri;
	  }

	  /// <summary>
	  /// Prefix accessor
	  /// </summary>
	  public virtual string Prefix
	  {
		  get
		  {
			return mPrefix;
		  }
		  set
		  {
			mPrefix = value;
		  }
	  }

	  /// <summary>
	  /// URI accessor
	  /// </summary>
	  public virtual string Uri
	  {
		  get
		  {
			return mUri;
		  }
		  set
		  {
			mUri = value;
		  }
	  }

	}

}
