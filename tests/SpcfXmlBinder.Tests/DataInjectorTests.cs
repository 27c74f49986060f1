/*
 * Checks the ISpcfXmlBinderDataInjector hooks. While serializing, the binder asks the injector for
 * an XML fragment for each written object and puts it inside that object's element. While
 * deserializing, it hands each fragment back with the object that owns it. NoteInjector writes a
 * note naming the object's type and records what it receives. A second test shows that a fragment
 * without the expected namespace declaration is refused.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Intuit.Spc.Foundations.Portability.Collections;
using Intuit.Spc.Foundations.Primary.Serialization;
using Xunit;

namespace BinderTests
{
    public class DataInjectorTests : BinderTestBase
    {
        public class Holder
        {
            public Address Home { get; set; }
            public int[] Numbers { get; set; }
            public SpcfArrayList<int> List { get; set; }
            public SpcfHashMap<string, int> Map { get; set; }
        }

        /// <summary>
        /// Injects a note naming the object's type, holding markup characters, and records what
        /// comes back.
        /// </summary>
        private class NoteInjector : ISpcfXmlBinderDataInjector
        {
            /// <summary>
            /// A field rather than a constant, so a test can substitute a declaration with another
            /// prefix and watch the binder refuse it.
            /// </summary>
            public string Namespace = "xmlns:SpcfNote=\"urn:note\"";
            public readonly List<Tuple<object, string>> Found = new List<Tuple<object, string>>();
            public int Resets;

            public string GetInjectedData(object serializedObject, ISpcfObjectResolver objectResolver)
            {
                // The note holds escaped & and <, so the fragment stays well-formed. When parsed
                // back, &amp; and &lt; become & and <, which the test compares in both the
                // attribute and the text.
                return "<Note " + Namespace + " of=\"" + serializedObject.GetType().Name + " &amp; &lt;\">" + serializedObject.GetType().Name + " &amp; &lt;</Note>";
            }

            public void InjectedDataFound(object deserializedObject, string xml, ISpcfObjectResolver objectResolver)
            {
                Found.Add(Tuple.Create(deserializedObject, xml));
            }

            public void Reset()
            {
                // Counts calls so a test can check how often the binder resets the injector.
                Resets++;
            }
        }

        private static Holder NewHolder()
        {
            // Yields five objects that each receive a note: the holder, its Address, the int
            // array, the list and the map.
            return new Holder { Home = new Address(), Numbers = new[] { 1 }, List = Make.List(2), Map = Make.Map("k", 3) };
        }

        [Fact]
        public void InjectedDataIsWrittenInsideEachObjectAndHandedBackOnceWithItsOwner()
        {
            NoteInjector writingInjector = new NoteInjector();
            SpcfXmlBinder writing = Binder();
            writing.DataInjector = writingInjector;
            // Uses the five-argument overload to pass true as the last argument, with the default
            // namespace resolver and no ISpcfResolver.
            writing.Serialize(Writer(), NewHolder(), (ISpcfResolver)null, SpcfXmlDefaultNamespaceResolver.CreateInstance(), true);
            NoteInjector readingInjector = new NoteInjector();
            SpcfXmlBinder reading = Binder();
            reading.DataInjector = readingInjector;

            Holder back = (Holder)reading.Deserialize(Reader(), (ISpcfResolver)null);

            // One Serialize call leads to exactly one Reset.
            Assert.Equal(1, writingInjector.Resets);
            // Five fragments, one per written object, each handed back once.
            Assert.Equal(5, readingInjector.Found.Count);
            HashSet<string> notes = new HashSet<string>();
            foreach (Tuple<object, string> found in readingInjector.Found)
            {
                XElement note = XElement.Parse(found.Item2);
                Assert.Equal(note.Attribute("of").Value, note.Value);
                // Notes of the Address arrive with back.Home; every other note, including those of
                // the array, list and map, arrives with the holder itself.
                Assert.Same(note.Value.StartsWith("Address") ? back.Home : back, found.Item1);
                notes.Add(note.Value);
            }
            // Ordinal sorting keeps the expected order independent of culture. Generic type names
            // keep their backtick arity suffix.
            Assert.Equal(new[] { "Address & <", "Holder & <", "Int32[] & <", "SpcfArrayList`1 & <", "SpcfHashMap`2 & <" }, new SortedSet<string>(notes, StringComparer.Ordinal));
        }

        [Fact]
        public void InjectedDataWithoutSpcfNamespaceIsRefused()
        {
            SpcfXmlBinder writing = Binder();
            writing.DataInjector = new NoteInjector { Namespace = "xmlns:other=\"urn:note\"" };

            // The fragment declares the prefix other instead of the expected one, so Serialize
            // throws.
            SpcfXmlBinderException e = Assert.Throws<SpcfXmlBinderException>(() => writing.Serialize(Writer(), NewHolder()));

            Assert.Equal("XML for injection did not include the required namespace element", e.Message);
        }
    }
}
