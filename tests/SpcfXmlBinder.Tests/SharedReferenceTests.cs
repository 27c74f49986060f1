/*
 * Checks that an object reached from several places is written in full once and read back as one
 * instance. SharedGraph puts the same Address in First, Second and All[0], plus a separate Single
 * that is used only once. AssertOneInstance uses Assert.Same to check that all three places hold
 * one object after the read.
 */
using System.Text.RegularExpressions;
using Intuit.Spc.Foundations.Primary.Serialization;
using Xunit;

namespace BinderTests
{
    public class SharedReferenceTests : BinderTestBase
    {
        private static Graph SharedGraph()
        {
            Address shared = new Address { Street = "S" };
            return new Graph { First = shared, Second = shared, All = new[] { shared }, Single = new Address { Street = "1" } };
        }

        private static void AssertOneInstance(Graph back)
        {
            Assert.Equal("S", back.First.Street);
            Assert.Same(back.First, back.Second);
            Assert.Same(back.First, back.All[0]);
            Assert.Equal("1", back.Single.Street);
        }

        [Fact]
        public void ObjectMetThriceIsWrittenOnceAndReadBackAsOneInstance()
        {
            Graph back = RoundTrip(SharedGraph());

            AssertOneInstance(back);
            // "S" appears in only one Street element, so the second and third references are
            // written without the object's content.
            Assert.Single(Regex.Matches(Xml(), "<Street>S</Street>"));
        }

        [Fact]
        public void CleanObjRefIdLeavesObjectsMetOnceWithoutIdInBothOverloadFamilies()
        {
            // Runs the same checks through both the ISpcfResolver and the ISpcfLinkResolver
            // overloads. In each, the trailing true turns on the option the test name calls clean
            // objRef ids.
            foreach (bool linkFamily in new[] { false, true })
            {
                if (linkFamily)
                {
                    Binder().Serialize(Writer(), SharedGraph(), (ISpcfLinkResolver)null, SpcfXmlDefaultNamespaceResolver.CreateInstance(), true);
                }
                else
                {
                    Binder().Serialize(Writer(), SharedGraph(), (ISpcfResolver)null, SpcfXmlDefaultNamespaceResolver.CreateInstance(), true);
                }

                // Three objRef attributes are expected: one on the shared object's full write and
                // one on each of its two references. Single is met once, so the next assertion
                // expects it with no id.
                Assert.Equal(3, Regex.Matches(Xml(), "xmlns:objRef").Count);
                Assert.Contains("<Single><Street>1</Street>", Xml());
                AssertOneInstance((Graph)Binder().Deserialize(Reader(), (ISpcfResolver)null));
            }
        }

        [Fact]
        public void SharedObjectReplacesWhatTheConstructorPutInAProperty()
        {
            Address shared = new Address { Street = "S" };

            // Home and Work must come back as the same instance. A new Prefilled object may
            // already hold values in these properties, and the read must replace those values with
            // the shared one.
            Prefilled back = RoundTrip(new Prefilled { Home = shared, Work = shared });

            Assert.Equal("S", back.Home.Street);
            Assert.Same(back.Home, back.Work);
        }
    }
}
