/*
 * Tests how the binder replaces objects with references when a resolver is given. Properties
 * marked for resolving become idRef attributes, linked values become xlink:href attributes, and
 * objects met more than once get objRef ids. Each test writes through Writer(), reads the same
 * output back through Reader() and inspects the text with Xml(), so the write must come before the
 * read. Assert.Same checks that the reader hands back the resolver's own instance rather than a
 * new object with equal fields.
 */
using System;
using System.Collections.Generic;
using Intuit.Spc.Foundations.Primary.Serialization;
using Intuit.Spc.Foundations.PrimarySpecific.Serialization;
using Xunit;

namespace BinderTests
{
    public class ResolverTests : BinderTestBase
    {
        [Fact]
        public void ResolveAnnotatedPropertiesAreWrittenAsIdRefAndResolvedBack()
        {
            Catalog catalog = new Catalog();
            Product product = catalog.Add("P1");

            // The cast chooses the ISpcfResolver overload. Item and Again both hold the same
            // product, so both are written as idRef P1.
            Binder().Serialize(Writer(), new Order { Item = product, Again = product }, (ISpcfResolver)catalog);
            Order back = (Order)Binder().Deserialize(Reader(), (ISpcfResolver)catalog);

            Assert.Contains("<Item xmlns:idRef=\"P1\"/>", Xml());
            Assert.Same(product, back.Item);
            Assert.Same(product, back.Again);
        }

        [Fact]
        public void LinkedPropertyArrayListAndMapValuesAreWrittenAsHrefAndResolvedBack()
        {
            Catalog catalog = new Catalog();
            // There is one product for each kind of holder the link test covers: a plain property,
            // an array, a list and a map.
            Product p1 = catalog.Add("P1"), p2 = catalog.Add("P2"), p3 = catalog.Add("P3"), p4 = catalog.Add("P4");
            Shop shop = new Shop { Featured = p1, Shelf = new[] { p2 }, Basket = Make.List(p3), ByName = Make.Map("four", p4) };

            Binder().Serialize(Writer(), shop, (ISpcfLinkResolver)catalog);
            Shop back = (Shop)Binder().Deserialize(Reader(), (ISpcfLinkResolver)catalog);

            Assert.Contains("xlink:href=\"/products/P1\"", Xml());
            // No Code element is written, so linked products appear only as hrefs and their own
            // fields are not written.
            Assert.DoesNotContain("<Code>", Xml());
            Assert.Same(p1, back.Featured);
            Assert.Same(p2, back.Shelf[0]);
            Assert.Same(p3, back.Basket.GetItem(0));
            Assert.Same(p4, back.ByName.GetItem("four"));
        }

        [Fact]
        public void LinkRootLinksTheRootAndALinkWithoutResolverFails()
        {
            Catalog catalog = new Catalog();
            Product product = catalog.Add("P1");

            // Passing true writes the root product itself as a link, so the whole document is just
            // its href.
            Binder().Serialize(Writer(), product, catalog, true);

            Assert.Same(product, Binder().Deserialize(Reader(), (ISpcfLinkResolver)catalog));
            // A null resolver cannot follow the root link, so reading throws, and the message
            // starts with the href it found.
            SpcfXmlBinderException e = Assert.Throws<SpcfXmlBinderException>(() => Binder().Deserialize(Reader(), (ISpcfResolver)null));
            Assert.StartsWith("Link found: /products/P1", e.Message);
        }

        /// <summary>
        /// Hands out ids in the order objects are first asked for: "id-0", then "id-1", and so on.
        /// Asking again for the same object returns its stored id.
        /// </summary>
        private class CountingIdentities : ISpcfObjectIdentityResolver
        {
            private readonly Dictionary<object, string> mIds = new Dictionary<object, string>();

            public string ResolveIdentity(object aObject)
            {
                if (!mIds.ContainsKey(aObject))
                {
                    // Count is read before the new entry is added, so the first object gets id-0.
                    mIds[aObject] = "id-" + mIds.Count;
                }
                return mIds[aObject];
            }
        }

        [Fact]
        public void IdentityResolverGivesTheObjRefIdsWritten()
        {
            Address shared = new Address { Street = "S" };
            SpcfXmlBinder writing = Binder();
            writing.ObjectIdentityResolver = new CountingIdentities();

            writing.Serialize(Writer(), new Graph { First = shared, Second = shared });
            Graph back = (Graph)Binder().Deserialize(Reader(), (ISpcfResolver)null);

            // The shared Address gets id-1, not id-0, so one object was given an identity before
            // it. First carries the full content, and Second is an empty element that points back
            // to First.
            Assert.Contains("<First xmlns:objRef=\"id-1\">", Xml());
            Assert.Contains("<Second xmlns:objRef=\"id-1\"/>", Xml());
            Assert.Same(back.First, back.Second);
        }

        [Fact]
        public void ObjectResolverSetOnTheBinderGivesTheObjectItHolds()
        {
            Address known = new Address();
            SpcfXmlBinder writing = Binder();
            writing.ObjectIdentityResolver = new CountingIdentities();
            writing.Serialize(Writer(), new Graph { First = new Address { Street = "S" } });
            SpcfObjectResolver objects = new SpcfObjectResolver();
            // Registering id-1 before the read makes the reader use known instead of building a
            // new Address. The reader then fills known from the XML, so its Street becomes "S".
            objects.AddIdentity("id-1", known);
            SpcfXmlBinder reading = Binder();
            reading.ObjectResolver = objects;

            Graph back = (Graph)reading.Deserialize(Reader(), (ISpcfResolver)null);

            Assert.Same(known, back.First);
            Assert.Equal("S", known.Street);
        }
    }
}
