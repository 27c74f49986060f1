/*
 * Shows that a caller-supplied ISpcfXmlNamespaceResolver controls the type information in the XML.
 * ShortNames maps each class to a URI built from its simple name and maps such URIs back for four
 * known types. The theory writes and reads a Zoo through both resolver families, ISpcfResolver and
 * ISpcfLinkResolver. It checks that the runtime types come back and that no assembly version text
 * appears.
 */
using System;
using System.Collections.Generic;
using Intuit.Spc.Foundations.Portability.Collections;
using Intuit.Spc.Foundations.Portability.Reflect;
using Intuit.Spc.Foundations.Primary.Serialization;
using Xunit;

namespace BinderTests
{
    public class NamespaceResolverTests : BinderTestBase
    {
        /// <summary>
        /// Maps each class to a short URI of its own and back.
        /// </summary>
        private class ShortNames : ISpcfXmlNamespaceResolver
        {
            /// <summary>
            /// Only these four types can be read back, which covers the root and the runtime types
            /// of Zoo's three polymorphic properties.
            /// </summary>
            private static readonly Type[] sTypes = { typeof(Zoo), typeof(Circle), typeof(Dog), typeof(Cat) };

            public SpcfClass Resolve(SpcfXmlNamespace xmlNamespace)
            {
                return Resolve(xmlNamespace, null);
            }

            public SpcfClass Resolve(SpcfXmlNamespace xmlNamespace, SpcfArrayList<SpcfClass> availableGenericParameters)
            {
                foreach (Type type in sTypes)
                {
                    // Compares the URI with urn: plus the simple name, so urn:Circle gives Circle.
                    // If two listed types shared a simple name, the first would win.
                    if (xmlNamespace.Uri == "urn:" + type.Name)
                    {
                        return SpcfClass.CreateInstance(type);
                    }
                }
                // Any other URI throws, so a written type missing from sTypes cannot be read.
                throw new ArgumentException(xmlNamespace.Uri);
            }

            public SpcfXmlNamespace Resolve(SpcfClass classType)
            {
                return Resolve(classType, null);
            }

            public SpcfXmlNamespace Resolve(SpcfClass classType, SpcfClass[] genericParameters)
            {
                // Every class gets prefix t and generic parameters are ignored, so Circle is
                // written as t bound to urn:Circle.
                return new SpcfXmlNamespace("t", "urn:" + classType.SimpleName);
            }
        }

        [Theory, InlineData(false), InlineData(true)]
        public void CallersNamespaceResolverWritesAndReadsTheTypeInfo(bool linkFamily)
        {
            Zoo zoo = new Zoo { Shape = new Circle { Radius = 2 }, Pet = new Dog { Name = "Rex" }, Animal = new Cat { Lives = 9 } };

            if (linkFamily)
            {
                Binder().Serialize(Writer(), zoo, (ISpcfLinkResolver)null, new ShortNames());
            }
            else
            {
                Binder().Serialize(Writer(), zoo, (ISpcfResolver)null, new ShortNames());
            }
            // The link-family overload also takes the root class explicitly.
            Zoo back = (Zoo)(linkFamily
                ? Binder().Deserialize(Reader(), SpcfClass.CreateInstance(typeof(Zoo)), (ISpcfLinkResolver)null, new ShortNames())
                : Binder().Deserialize(Reader(), (ISpcfResolver)null, new ShortNames()));

            Assert.Contains("<t:Shape xmlns:t=\"urn:Circle\"", Xml());
            // Short URIs replace assembly-qualified names, so no Version= text is written.
            Assert.DoesNotContain("Version=", Xml());
            Assert.Equal(2, Assert.IsType<Circle>(back.Shape).Radius);
            Assert.Equal("Rex", Assert.IsType<Dog>(back.Pet).Name);
            Assert.Equal(9, Assert.IsType<Cat>(back.Animal).Lives);
        }
    }
}
