/*
 * Declares a hook that supplies extra string data for an object being serialized and receives XML
 * back for a deserialized object, each time with an object resolver.
 */
namespace Intuit.Spc.Foundations.Primary.Serialization
{
    public interface ISpcfXmlBinderDataInjector
    {
        string GetInjectedData(
            object serializedObject,
            ISpcfObjectResolver objectResolver
            );

        void InjectedDataFound(
            object deserializedObject,
            string xml,
            ISpcfObjectResolver objectResolver
            );

        void Reset();
    }
}
