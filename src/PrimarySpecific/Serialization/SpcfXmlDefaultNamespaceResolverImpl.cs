/*
 * Reads a class's generic type arguments for the namespace resolver by using .NET reflection on
 * the wrapped System.Type.
 */
using Intuit.Spc.Foundations.PrimarySpecific.Serialization;
using Intuit.Spc.Foundations.Portability.Collections;
using Intuit.Spc.Foundations.Portability.Reflect;

namespace Intuit.Spc.Foundations.PrimarySpecific.Serialization
{
	public class SpcfXmlDefaultNamespaceResolverImpl : Intuit.Spc.Foundations.Primary.Serialization.SpcfXmlDefaultNamespaceResolver
	{
		public SpcfXmlDefaultNamespaceResolverImpl() : base()
		{
		}

		public override SpcfArrayList<SpcfClass> GetGenericParametersFromClass(SpcfClass classType)
		{
			SpcfArrayList<SpcfClass> list = SpcfArrayList<SpcfClass>.CreateInstance<SpcfClass>();
			// Arguments come back in declaration order. For a dictionary of string to int, the
			// list holds string and then int. A non-generic type gives an empty array, so the
			// returned list is empty.
			System.Type[] types = classType.EncapsulatedType.GetGenericArguments();
			foreach(System.Type type in types) {
				list.Add(SpcfClass.CreateInstance(type));
			}
			return list;
		}
	}
}
