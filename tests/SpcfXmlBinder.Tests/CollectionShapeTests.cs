/*
 * Round-trips SpcfArrayList and SpcfHashMap values through the binder, both as properties and as
 * the root object. Element and value types include primitives, classes, enums, SpcfCalendar and
 * SpcfUniqueId. The theories run with withClass false and true, a flag handed to RoundTrip. A last
 * check fixes the element name written for a plain List<string> at the root.
 */
using Intuit.Spc.Foundations.Portability;
using Intuit.Spc.Foundations.Portability.Collections;
using Intuit.Spc.Foundations.Portability.Util;
using Xunit;

namespace BinderTests
{
    public class CollectionShapeTests : BinderTestBase
    {
        [Theory, InlineData(false), InlineData(true)]
        public void ListsMapsAndSpcfNamedTypesComeBackAsProperties(bool withClass)
        {
            // Widget is declared as Shape but holds an SpcfWidget. This checks that a caller type
            // whose name starts with Spcf still comes back as its own runtime type.
            Collections collections = new Collections
            {
                Ints = Make.List(1, 2, 3),
                Addresses = Make.List(new Address { Street = "A" }, new Address { Street = "B" }),
                Counts = Make.Map("x", 7),
                Places = Make.Map("home", new Address { Street = "H", Number = 3 }),
                Widget = new SpcfWidget { Parts = 12 }
            };

            Collections back = RoundTrip(collections, withClass);

            Assert.Equal(new[] { 1, 2, 3 }, back.Ints);
            Assert.Equal("B", back.Addresses.GetItem(1).Street);
            Assert.Equal(7, back.Counts.GetItem("x"));
            Assert.Equal(3, back.Places.GetItem("home").Number);
            Assert.Equal(12, Assert.IsType<SpcfWidget>(back.Widget).Parts);
        }

        [Fact]
        public void EnumsCalendarsAndUniqueIdsComeBackInArraysListsAndMaps()
        {
            // The id is random on each run, so it is compared through ToString rather than with a
            // fixed value.
            SpcfUniqueId id = SpcfUniqueId.GenerateRandomUniqueId();
            Values values = new Values
            {
                Colors = new[] { Color.Blue, Color.Red }, Dates = new[] { Make.When }, Ids = new[] { id },
                ColorList = Make.List(Color.Green), DateList = Make.List(Make.When), IdList = Make.List(id),
                DateByColor = Make.Map(Color.Red, Make.When), IdByName = Make.Map("a", id)
            };

            Values back = RoundTrip(values);

            Assert.Equal(new[] { Color.Blue, Color.Red }, back.Colors);
            // Calendars are compared by their Time value, since the object that comes back is a
            // different instance.
            Assert.Equal(Make.When.Time, back.Dates[0].Time);
            Assert.Equal(id.ToString(), back.Ids[0].ToString());
            Assert.Equal(Color.Green, back.ColorList.GetItem(0));
            Assert.Equal(Make.When.Time, back.DateList.GetItem(0).Time);
            Assert.Equal(id.ToString(), back.IdList.GetItem(0).ToString());
            // The enum key checks that map keys other than strings survive the round trip.
            Assert.Equal(Make.When.Time, back.DateByColor.GetItem(Color.Red).Time);
            Assert.Equal(id.ToString(), back.IdByName.GetItem("a").ToString());
        }

        [Theory, InlineData(false), InlineData(true)]
        public void ListAndMapComeBackAtTheRoot(bool withClass)
        {
            // At the root there is no declared property type, so the element type must be
            // recovered from the XML.
            SpcfArrayList<Address> list = RoundTrip(Make.List(new Address { Street = "A" }, new Address { Street = "B" }), withClass);
            Assert.Equal("B", list.GetItem(1).Street);

            SpcfHashMap<string, Address> map = RoundTrip(Make.Map("k", new Address { Street = "M" }), withClass);
            Assert.Equal("M", map.GetItem("k").Street);

            // A standard generic List at the root is written as an empty element named after the
            // CLR type name List`1, with the backtick in escaped form.
            Binder().Serialize(Writer(), new System.Collections.Generic.List<string>());
            Assert.Equal("<List_0x60_1/>", Xml());
        }
    }
}
