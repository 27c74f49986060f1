using Intuit.Spc.Foundations.Portability.Collections;
using Intuit.Spc.Foundations.Portability.Reflect;
using Intuit.Spc.Foundations.Primary.Xml;

namespace Intuit.Spc.Foundations.Primary.Serialization
{
    /// <summary>
    /// The xml binder central interface, used to request the serialization/deserialization
    /// process.
    /// Also see primitive representations listed at 'data types'
    /// </summary>
    public abstract class SpcfXmlBinder
    {
        public SpcfXmlBinder()
        {
        }

        public static SpcfXmlBinder CreateInstance()
        {
            // Every binder comes from the factory instance set up by the factory's static
            // constructor.
            return SpcfXmlBinderFactory.Instance.CreateXmlBinder();
        }

        /// <summary>
        /// Serialize the simplified object using the writer.
        /// Note: Use SpcfXmlFileWriter and SpcfXmlStreamWriter to
        /// write out to a file or stream respectively.
        /// </summary>
        /// <example>
        /// SpcfXmlBinder binder = SpcfXmlBinder.CreateInstance();
        /// binder.Serialize (new SpcfXmlFileWriter("test.xml"), object);
        /// </example>
        /// <param name="writer">The Xml Writer used by the serializer.</param>
        /// <param name="obj">The object to serialize.</param>
        public abstract void Serialize(SpcfXmlWriter writer, object obj);

        /// <summary>
        /// Serialize the simplified object using the writer.
        /// Note: Use SpcfXmlFileWriter and SpcfXmlStreamWriter to
        /// write out to a file or stream respectively.
        /// </summary>
        /// <example>
        /// SpcfXmlBinder binder = SpcfXmlBinder.CreateInstance();
        /// binder.Serialize (new SpcfXmlFileWriter("test.xml"), object, resolver);
        /// </example>
        /// <param name="writer">The Xml Writer used by the serializer.</param>
        /// <param name="obj">The object to serialize.</param>
        /// <param name="resolver"> The SpcfResolver interface from which
        /// an instance for a given uri can be acquired.
        /// </param>
        public abstract void Serialize(SpcfXmlWriter writer, object obj, ISpcfResolver resolver);

        /// <summary>
        /// Serialize the simplified object using the writer.
        /// Note: Use SpcfXmlFileWriter and SpcfXmlStreamWriter to
        /// write out to a file or stream respectively. The default
        /// spcf and xsi namespaces will be included by default.
        /// </summary>
        /// <example>
        /// SpcfXmlBinder binder = SpcfXmlBinder.CreateInstance();
        /// binder.Serialize (new SpcfXmlFileWriter("test.xml"), object, resolver, 
        /// new SpcfXmlDefaultNamespaceResolver());
        /// </example>
        /// <param name="writer">The Xml Writer used by the serializer.</param>
        /// <param name="obj">The object to serialize.</param>
        /// <param name="resolver"> The SpcfResolver interface from which
        /// an instance for a given uri can be acquired.
        /// </param>
        /// <param name="namespaceResolver">A user implemented interface to
        /// resolve non-default namespaces encountered during serialization.
        /// </param>
        public abstract void Serialize(SpcfXmlWriter writer, object obj, ISpcfResolver resolver, ISpcfXmlNamespaceResolver namespaceResolver);

        /// <summary>
        /// Serialize the simplified object using the writer.
        /// Note: Use SpcfXmlFileWriter and SpcfXmlStreamWriter to
        /// write out to a file or stream respectively.
        /// The default spcf and xsi namespaces will be included by default.
        /// </summary>
        /// <example>
        /// SpcfXmlBinder binder = SpcfXmlBinder.CreateInstance();
        /// binder.Serialize (new SpcfXmlFileWriter("test.xml"), object, resolver, 
        /// new SpcfXmlDefaultNamespaceResolver(), cleanObjRefId);
        /// </example>
        /// <param name="writer">The Xml Writer used by the serializer.</param>
        /// <param name="obj">The object to serialize.</param>
        /// <param name="resolver"> The SpcfResolver interface from which
        /// an instance for a given uri can be acquired.
        /// </param>
        /// <param name="namespaceResolver">A user implemented interface to
        /// resolve non-default namespaces encountered during serialization.
        /// </param>
        /// <param name="cleanObjRefId">It indicates whether the object identities to "Desired_Identity" be cleaned so the result XML is 
        /// invariant or not after the serialization.</param>
        public abstract void Serialize(SpcfXmlWriter writer, object obj, ISpcfResolver resolver, ISpcfXmlNamespaceResolver namespaceResolver, bool cleanObjRefId);

        /// <summary>
        /// Serialize the simplified object using the supplied ISpcfLinkResolver.
        /// Note: Use SpcfXmlFileWriter and SpcfXmlStreamWriter to
        /// write out to a file or stream respectively.
        /// </summary>
        /// <example>
        /// SpcfXmlBinder binder = SpcfXmlBinder.CreateInstance();
        /// binder.Serialize (new SpcfXmlFileWriter("test.xml"), object, resolver);
        /// </example>
        /// <param name="writer">The Xml Writer used by the serializer.</param>
        /// <param name="obj">The object to serialize.</param>
        /// <param name="resolver"> The SpcfResolver interface from which
        /// an instance for a given uri can be acquired.
        /// </param>
        /// 
        public abstract void Serialize(SpcfXmlWriter writer, object obj, ISpcfLinkResolver resolver);


        /// <summary>
        /// Serialize the simplified object using the supplied ISpcfLinkResolver.
        /// Note: Use SpcfXmlFileWriter and SpcfXmlStreamWriter to
        /// write out to a file or stream respectively. The default namespaces will be
        /// included by default.
        /// </summary>
        /// <param name="writer">The Xml Writer used by the serializer.</param>
        /// <param name="obj">The object to serialize.</param>
        /// <param name="resolver"> The SpcfResolver interface from which
        /// an instance for a given uri can be acquired.
        /// </param>
        /// <param name="namespaceResolver">A user implemented interface to
        /// resolve non-default namespaces encountered during serialization.
        /// </param>
        /// 
        public abstract void Serialize(SpcfXmlWriter writer, object obj, ISpcfLinkResolver resolver, ISpcfXmlNamespaceResolver namespaceResolver);

        /// <summary>
        /// Serialize the simplified object using the supplied ISpcfLinkResolver.
        /// Note: Use SpcfXmlFileWriter and SpcfXmlStreamWriter to
        /// write out to a file or stream respectively. The default spcf and xsi
        /// namespaces will be stored in the root tag.
        /// </summary>
        /// <example>
        /// SpcfXmlBinder binder = SpcfXmlBinder.CreateInstance();
        /// binder.Serialize (new SpcfXmlFileWriter("test.xml"), object, resolver, 
        /// new SpcfXmlDefaultNamespaceResolver(), cleanObjRefId);
        /// </example>
        /// <param name="writer">The Xml Writer used by the serializer.</param>
        /// <param name="obj">The object to serialize.</param>
        /// <param name="resolver"> The SpcfResolver interface from which
        /// an instance for a given uri can be acquired.
        /// </param>
        /// <param name="namespaceResolver">A user implemented interface to
        /// resolve non-default namespaces encountered during serialization.
        /// </param>
        /// <param name="cleanObjRefId">It indicates whether the object identities to "Desired_Identity" be cleaned so the result XML is 
        /// invariant or not after the serialization.</param>
        public abstract void Serialize(SpcfXmlWriter writer, object obj, ISpcfLinkResolver resolver, ISpcfXmlNamespaceResolver namespaceResolver, bool cleanObjRefId);

        /// <summary>
        /// When linkRoot is set, the root object is meant to go through the link resolver as well.
        /// </summary>
        public abstract void Serialize(SpcfXmlWriter writer, object obj, ISpcfLinkResolver resolver, bool linkRoot);

        public abstract void Serialize(SpcfXmlWriter writer, object obj, ISpcfLinkResolver resolver, bool linkRoot, ISpcfXmlNamespaceResolver namespaceResolver);

        public abstract void Serialize(SpcfXmlWriter writer, object obj, ISpcfLinkResolver resolver, bool linkRoot, ISpcfXmlNamespaceResolver namespaceResolver, bool cleanObjRefId);

        /// <summary>
        /// Deserializes the simplified type back into spcf.
        /// Note: Use SpcfXmlFileReader and SpcfXmlStreamReader to
        /// read from a file or stream respectively.
        ///  
        /// Example SpcfXmlBinder binder = SpcfXmlBinder.CreateInstance();
        /// SpcfCustomer customer = (SpcfCustomer)binder.Deserialize (new SpcfXmlFileReader("test"), resolver);
        /// </summary>
        /// <param name="reader">The Xml Reader from which to pump xml content.</param>
        /// <param name="resolver"> A user implemented resolver interface from which
        /// an instance for a given uri can be acquired.
        /// </param>
        /// <returns> The spcf object stored by the serialized form.
        /// </returns>
        public abstract object Deserialize(SpcfXmlReader reader, ISpcfLinkResolver resolver);

        /// <summary>
        /// The overloads taking a class give the expected root type instead of leaving it to the
        /// XML.
        /// </summary>
        public abstract object Deserialize(SpcfXmlReader reader, SpcfClass classType, ISpcfLinkResolver resolver);

        /// <summary>
        /// Deserializes the simplified type back into spcf.
        /// Note: Use SpcfXmlFileReader and SpcfXmlStreamReader to
        /// read from a file or stream respectively.
        /// Example SpcfXmlBinder binder = SpcfXmlBinder.CreateInstance();
        /// SpcfCustomer customer = (SpcfCustomer)binder.Deserialize (new SpcfXmlFileReader("test"));
        /// </summary>
        /// <param name="reader">The Reader for Xml.</param>
        /// <param name="resolver"> A user implemented resolver interface from which
        /// an instance for a given uri can be acquired.
        /// </param>
        /// <returns> The spcf object derived from the serialized content.
        /// </returns>
        public abstract object Deserialize(SpcfXmlReader reader, ISpcfLinkResolver resolver, ISpcfXmlNamespaceResolver namespaceResolver);

        public abstract object Deserialize(SpcfXmlReader reader, SpcfClass classType, ISpcfLinkResolver resolver, ISpcfXmlNamespaceResolver namespaceResolver);

        /// <summary>
        /// Deserializes the simplified type back into spcf.
        /// Note: Use SpcfXmlFileReader and SpcfXmlStreamReader to
        /// read from a file or stream respectively.
        /// Example SpcfXmlBinder binder = SpcfXmlBinder.CreateInstance();
        /// SpcfCustomer customer = (SpcfCustomer)binder.Deserialize (new SpcfXmlFileReader("test"));
        /// </summary>
        /// <param name="reader">The Xml Reader from which to pump xml content.</param>
        /// <param name="resolver"> A user implemented resolver interface from which
        /// an instance for a given uri can be acquired.
        /// </param>
        /// <returns> The spcf object stored by the serialized form.
        /// </returns>
        public abstract object Deserialize(SpcfXmlReader reader, ISpcfResolver resolver);

        public abstract object Deserialize(SpcfXmlReader reader, SpcfClass classType, ISpcfResolver resolver);

        /// <summary>
        /// Deserializes the simplified type back into spcf.
        /// Note: Use SpcfXmlFileReader and SpcfXmlStreamReader to
        /// read from a file or stream respectively. Example SpcfXmlBinder binder = 
        /// SpcfXmlBinder.CreateInstance(); SpcfCustomer customer = (SpcfCustomer)binder.Deserialize
        /// (new SpcfXmlFileReader("test"), namespaceResolver);
        /// </summary>
        /// <param name="reader">The Reader for Xml.</param>
        /// <param name="resolver"> A user implemented resolver interface from which
        /// an instance for a given uri can be acquired.
        /// </param>
        /// <param name="namespaceResolver"> A user implemented resolver interface from which an instance for a 
        /// non-default namespace can be acquired.</param>
        /// <returns> The spcf object stored by the serialized form.
        /// </returns>
        public abstract object Deserialize(SpcfXmlReader reader, ISpcfResolver resolver, ISpcfXmlNamespaceResolver namespaceResolver);

        public abstract object Deserialize(SpcfXmlReader reader, SpcfClass classType, ISpcfResolver resolver, ISpcfXmlNamespaceResolver namespaceResolver);

        /// @deprecated Use field names over method names. Also getters/setters are deprecated.
        public abstract ISpcfObjectIdentityResolver ObjectIdentityResolver { set; }
        /// @deprecated Use field names over method names. Also getters/setters are deprecated.
        public abstract ISpcfObjectResolver ObjectResolver { set; }
        /// @deprecated Use field names over method names. Also getters/setters are deprecated.
        public abstract ISpcfXmlBinderDataInjector DataInjector { set; }
    }
}
