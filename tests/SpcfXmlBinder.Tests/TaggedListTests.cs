/*
 * Tests round-trips of TaggedList values, both as a property and as the root object. Each
 * TaggedValue must keep its value, its tags in order (read back through TagString as a
 * comma-joined string) and its DefaultValue flag. The subclass NotedValue must also keep its extra
 * Note. The last test uses a link resolver in both directions: on writing, the first item is
 * replaced by an href, and on reading, a hand-written document links the whole list.
 */
using System;
using System.IO;
using Intuit.Spc.Foundations.Primary.Serialization;
using Xunit;

namespace BinderTests
{
    public class TaggedListTests : BinderTestBase
    {
        private static TaggedList<string, TaggedValue<string>> Prices()
        {
            TaggedList<string, TaggedValue<string>> prices = new TaggedList<string, TaggedValue<string>>();
            TaggedValue<string> price = new TaggedValue<string> { Value = "9.99", DefaultValue = true };
            price.AddTag("retail");
            price.AddTag("eu");
            prices.Add(price);
            prices.Add(new TaggedValue<string> { Value = "5" });
            return prices;
        }

        private static void AssertPrices(TaggedList<string, TaggedValue<string>> prices)
        {
            // Tags come back in the order they were added, joined as "retail,eu". The second item
            // had no tags and no default set, so it gives "" and false.
            Assert.Equal(("9.99", "retail,eu", true), (prices.GetItem(0).Value, prices.GetItem(0).TagString, prices.GetItem(0).DefaultValue));
            Assert.Equal(("5", "", false), (prices.GetItem(1).Value, prices.GetItem(1).TagString, prices.GetItem(1).DefaultValue));
        }

        [Fact]
        public void TaggedListPropertyKeepsValuesTagsDefaultsAndSubclassProperties()
        {
            TaggedList<int, NotedValue> noted = new TaggedList<int, NotedValue>();
            noted.Add(new NotedValue { Value = 3, Note = "n & m" });

            TaggedHolder back = RoundTrip(new TaggedHolder { Prices = Prices(), Noted = noted });

            AssertPrices(back.Prices);
            Assert.Equal((3, "n & m"), (back.Noted.GetItem(0).Value, back.Noted.GetItem(0).Note));
        }

        [Fact]
        public void TaggedListComesBackAtTheRoot()
        {
            AssertPrices(RoundTrip(Prices()));
        }

        private class ListLinks : ISpcfLinkResolver
        {
            public readonly TaggedList<string, TaggedValue<string>> List = Prices();

            /// <summary>
            /// Only the first item of this instance's own list maps to a link. Any other object
            /// gets null and is written normally.
            /// </summary>
            public string Resolve(object o)
            {
                return ReferenceEquals(o, List.GetItem(0)) ? "/prices/0" : null;
            }

            /// <summary>
            /// Only "/lists/prices" resolves, and it gives this instance's list. Every other href
            /// gives null.
            /// </summary>
            public object Resolve(string xlink)
            {
                return xlink == "/lists/prices" ? List : null;
            }

            /// <summary>
            /// This overload ignores the object resolver and uses the one-argument lookup.
            /// </summary>
            public object Resolve(string xlink, ISpcfObjectResolver objectResolver)
            {
                return Resolve(xlink);
            }
        }

        [Fact]
        public void LinkedTaggedListIsResolvedThroughTheLinkResolver()
        {
            ListLinks written = new ListLinks();
            Binder().Serialize(Writer(), new TaggedHolder { Prices = written.List }, written);
            // The first item element inside Prices is written empty, carrying only the href from
            // the resolver, and the next element follows right after it.
            Assert.Matches(":Prices [^>]*><TaggedValue_0x60_1 [^>]*xlink:href=\"/prices/0\"/><", Xml());

            // Overwrites the test file with a document whose Prices element is only a link. The
            // namespace holds the assembly-qualified type name so that the reader can build a
            // TaggedHolder.
            File.WriteAllText(Path, "<h:TaggedHolder xmlns:h=\"" + typeof(TaggedHolder).AssemblyQualifiedName + "\" xmlns:xlink=\"http://www.w3.org/1999/xlink\"><Prices xlink:href=\"/lists/prices\"/></h:TaggedHolder>");
            // A fresh ListLinks is used here, so back.Prices can only be this instance's list,
            // which proves it came through the resolver.
            ListLinks links = new ListLinks();

            TaggedHolder back = (TaggedHolder)Binder().Deserialize(Reader(), links);

            Assert.Same(links.List, back.Prices);
        }
    }
}
