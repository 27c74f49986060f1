/*
 * Fixes the binder's failure behaviour. It checks the parameter names that null-argument
 * exceptions report, that a binder serves only one call whether it succeeded or failed, and the
 * messages and inner exceptions for malformed XML, a missing file, an unknown property, an
 * unloadable type and a root without type information. ReadFails writes the given XML to the
 * shared test file and expects deserializing it to throw. Root wraps a body in an Address element
 * whose namespace is the assembly-qualified type name.
 */
using System;
using System.IO;
using Intuit.Spc.Foundations.Portability;
using Intuit.Spc.Foundations.Primary.Serialization;
using Xunit;

namespace BinderTests
{
    public class ErrorTests : BinderTestBase
    {
        private static readonly Address sAddress = new Address { Street = "S" };

        [Fact]
        public void NullArgumentsAreRefusedNamingTheParameter()
        {
            Assert.Equal("writer", Assert.Throws<SpcfArgumentNullException>(() => Binder().Serialize(null, sAddress)).ParamName);
            Assert.Equal("obj", Assert.Throws<SpcfArgumentNullException>(() => Binder().Serialize(Writer(), null)).ParamName);
            Assert.Equal("reader", Assert.Throws<SpcfArgumentNullException>(() => Binder().Deserialize(null, (ISpcfResolver)null)).ParamName);
            // A null ISpcfResolver is accepted here, but a null namespace resolver is refused.
            Assert.Equal("namespaceResolver", Assert.Throws<SpcfArgumentNullException>(() => Binder().Serialize(Writer(), sAddress, (ISpcfResolver)null, null)).ParamName);
            Assert.Equal("namespaceResolver", Assert.Throws<SpcfArgumentNullException>(() => Binder().Deserialize(Reader(), (ISpcfLinkResolver)null, null)).ParamName);
        }

        [Fact]
        public void BinderServesOneCallAfterSuccessAndAfterFailure()
        {
            SpcfXmlBinder binder = Binder();
            binder.Serialize(Writer(), sAddress);
            // The second call on the same binder fails even though the first one succeeded.
            Assert.StartsWith("A new instance of SpcfXmlBinder must be created", Assert.Throws<SpcfXmlBinderException>(() => binder.Serialize(Writer(), sAddress)).Message);

            SpcfXmlBinder failed = Binder();
            // Reading a missing file fails, and that failed call also uses up the binder.
            Assert.Throws<SpcfXmlBinderException>(() => failed.Deserialize(new Intuit.Spc.Foundations.Primary.Xml.SpcfXmlFileReader(Path + ".missing"), (ISpcfResolver)null));
            Assert.StartsWith("A new instance of SpcfXmlBinder must be created", Assert.Throws<SpcfXmlBinderException>(() => failed.Deserialize(Reader(), (ISpcfResolver)null)).Message);
        }

        private SpcfXmlBinderException ReadFails(string xml)
        {
            File.WriteAllText(Path, xml);
            return Assert.Throws<SpcfXmlBinderException>(() => Binder().Deserialize(Reader(), (ISpcfResolver)null));
        }

        private static string Root(string body)
        {
            // The namespace URI carries the type, so the binder can find the class for the root
            // element.
            return "<a:Address xmlns:a=\"" + typeof(Address).AssemblyQualifiedName + "\">" + body + "</a:Address>";
        }

        [Fact]
        public void UnreadableInputFails()
        {
            // A mismatched end tag and a missing root end tag both reach the caller as
            // SpcfXmlBinderException wrapping SpcfInvalidXmlException.
            Assert.IsType<Intuit.Spc.Foundations.Primary.Xml.SpcfInvalidXmlException>(ReadFails(Root("<Street>x</Stret>")).InnerException);
            Assert.IsType<Intuit.Spc.Foundations.Primary.Xml.SpcfInvalidXmlException>(ReadFails(Root("<Street>x</Street>").Replace("</a:Address>", "")).InnerException);
            File.Delete(Path);
            // With the file deleted, the reader's SpcfIOException is wrapped in the same way.
            SpcfXmlBinderException missing = Assert.Throws<SpcfXmlBinderException>(() => Binder().Deserialize(Reader(), (ISpcfResolver)null));
            Assert.IsType<Intuit.Spc.Foundations.Portability.Io.SpcfIOException>(missing.InnerException);
        }

        [Fact]
        public void XmlThatNamesNoPropertyOrTypeFails()
        {
            Assert.Equal("No property found for name: Bogus.", ReadFails(Root("<Bogus>1</Bogus>")).Message);
            Assert.Equal("Failed to load class: No.Such.Type, NoAssembly", ReadFails("<x:Thing xmlns:x=\"No.Such.Type, NoAssembly\"/>").Message);
            // A root element with no namespace gives the binder no type to build.
            Assert.Equal("Cannot deserialize. No namepace type info specified.", ReadFails("<Address><Street>x</Street></Address>").Message);
        }
    }
}
