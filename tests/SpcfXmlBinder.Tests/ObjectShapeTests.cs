/*
 * Round-trips single objects through the binder, with and without the withClass flag. Cases cover
 * every primitive kind plus enum, SpcfCalendar and SpcfUniqueId, and properties typed as abstract
 * class, interface or base class. They also cover a private-setter property inherited from a base,
 * and arrays of primitives, classes and abstract elements that contain nulls. The tests also check
 * what is left out of the XML.
 */
using System.Text.RegularExpressions;
using Intuit.Spc.Foundations.Portability;
using Xunit;

namespace BinderTests
{
    public class ObjectShapeTests : BinderTestBase
    {
        [Theory, InlineData(false), InlineData(true)]
        public void EveryPrimitiveKindComesBackAndNullAndExcludedAreNotWritten(bool withClass)
        {
            // Text has leading and trailing spaces, CR LF, a tab and an already-escaped entity,
            // all of which must survive unchanged. long.MaxValue and 0.1 + 0.2 check that numbers
            // keep full precision.
            AllPrimitives all = new AllPrimitives
            {
                Text = "  two\r\nlines\t&lt; ", Int = -5, Long = long.MaxValue, Short = -300, Byte = 200, Float = 1.1f,
                Double = 0.1 + 0.2, Bool = true, Char = '<', Color = Color.Green, When = Make.When,
                Id = SpcfUniqueId.GenerateRandomUniqueId(), Secret = "hidden"
            };

            AllPrimitives back = RoundTrip(all, withClass);

            Assert.Equal(all.Text, back.Text);
            Assert.Equal(all.Int, back.Int);
            Assert.Equal(all.Long, back.Long);
            Assert.Equal(all.Short, back.Short);
            Assert.Equal(all.Byte, back.Byte);
            Assert.Equal(all.Float, back.Float);
            Assert.Equal(all.Double, back.Double);
            Assert.True(back.Bool);
            // A lone < must be escaped on write and restored on read.
            Assert.Equal('<', back.Char);
            Assert.Equal(Color.Green, back.Color);
            Assert.Equal(Make.When.Time, back.When.Time);
            Assert.Equal(all.Id.ToString(), back.Id.ToString());
            Assert.Null(back.Missing);
            Assert.Null(back.NoAddress);
            // Secret was set but excluded, so it comes back null.
            Assert.Null(back.Secret);
            // Null and excluded properties leave no element in the XML.
            Assert.DoesNotContain("Missing", Xml());
            Assert.DoesNotContain("Secret", Xml());
        }

        [Theory, InlineData(false), InlineData(true)]
        public void AbstractInterfaceAndBaseTypedPropertiesComeBackAsTheirRuntimeTypes(bool withClass)
        {
            Customer keeper = new Customer { Name = "Ann" };
            keeper.AssignKey("K-1");
            Zoo zoo = new Zoo { Shape = new Circle { Label = "c", Radius = 2.5 }, Pet = new Dog { Name = "Rex", Barks = true }, Animal = new Cat { Name = "Tom", Lives = 9 }, Keeper = keeper };

            Zoo back = RoundTrip(zoo, withClass);

            Circle circle = Assert.IsType<Circle>(back.Shape);
            Assert.Equal(("c", 2.5), (circle.Label, circle.Radius));
            Dog dog = Assert.IsType<Dog>(back.Pet);
            Assert.Equal(("Rex", true), (dog.Name, dog.Barks));
            Cat cat = Assert.IsType<Cat>(back.Animal);
            Assert.Equal(("Tom", 9), (cat.Name, cat.Lives));
            // Key comes back even though its setter is private and it is declared on the base
            // Entity.
            Assert.Equal(("Ann", "K-1"), (back.Keeper.Name, back.Keeper.Key));
            // Key is written exactly once, not once per class level.
            Assert.Single(Regex.Matches(Xml(), "<Key>"));
        }

        [Theory, InlineData(false), InlineData(true)]
        public void ArraysOfPrimitivesClassesAndAbstractElementsComeBack(bool withClass)
        {
            Arrays arrays = new Arrays
            {
                Numbers = new[] { 3, 5 },
                Addresses = new[] { new Address { Street = "A", Number = 1 }, null, new Address { Street = "B", Number = 2 } },
                Shapes = new Shape[] { new Circle { Radius = 1 }, null, new Square { Side = 4 } }
            };

            Arrays back = RoundTrip(arrays, withClass);

            Assert.Equal(new[] { 3, 5 }, back.Numbers);
            // Null elements are dropped. Three-element arrays with a null in the middle come back
            // with two elements, so later indexes shift down by one.
            Assert.Equal((2, 2), (back.Addresses.Length, back.Shapes.Length));
            Assert.Equal(new[] { "A", "B" }, new[] { back.Addresses[0].Street, back.Addresses[1].Street });
            // Addresses[1] is the instance that was at index 2 before the null was dropped.
            Assert.Equal(2, back.Addresses[1].Number);
            Assert.Equal(1, Assert.IsType<Circle>(back.Shapes[0]).Radius);
            Assert.Equal(4, Assert.IsType<Square>(back.Shapes[1]).Side);
        }
    }
}
