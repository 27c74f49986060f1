/*
 * Supplies the concrete xml binder and default namespace resolver. Initialize stores one instance
 * in sFactory.
 */
using Intuit.Spc.Foundations.Primary.Serialization;

namespace Intuit.Spc.Foundations.PrimarySpecific.Serialization
{

	/// <summary>
	/// Xml binder factory implementation
	/// </summary>
	public class SpcfXmlBinderFactoryImpl : SpcfXmlBinderFactory
	{

	  /// <summary>
	  /// Creates an xml binder
	  /// </summary>
	  /// <returns> binder instance </returns>
	  public override SpcfXmlBinder CreateXmlBinder()
	  {
		return new SpcfXmlBinderImpl();
	  }

	  /// <summary>
	  /// Creates a default namespace resolver
	  /// </summary>
	  /// <returns> resolver instance </returns>
	  public override SpcfXmlDefaultNamespaceResolver CreateDefaultNamespaceResolver()
	  {
		// This is the instance that SpcfXmlDefaultNamespaceResolver.CreateInstance returns when
		// this factory is in use.
		return new SpcfXmlDefaultNamespaceResolverImpl();
	  }

	  /// <summary>
	  /// Initializes the factory
	  /// </summary>
	  public static void Initialize()
	  {
		// Only the first call creates a factory; later calls keep whatever sFactory already holds.
		if (sFactory == null)
		{
		  sFactory = new SpcfXmlBinderFactoryImpl();
		}
	  }
	}

}
