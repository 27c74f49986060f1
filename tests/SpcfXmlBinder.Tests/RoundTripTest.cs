/*
 * Round-trips a Person through the binder and compares it field by field. The name contains <, &,
 * a double quote and an apostrophe, which tests XML escaping. An enum, a bool, an int and a nested
 * Address are compared as well.
 */
using Xunit;

namespace BinderTests
{
    public class RoundTripTest : BinderTestBase
    {
        [Fact]
        public void ObjectWithPrimitivesAndNestedObjectComesBackFieldByField()
        {
            Person person = new Person { Name = "<a & \"b\" 'c'>", Age = 42, Active = true, Favorite = Color.Blue, Home = new Address { Street = "Main", Number = 7 } };

            Person back = RoundTrip(person);

            Assert.Equal(person.Name, back.Name);
            Assert.Equal(42, back.Age);
            Assert.True(back.Active);
            Assert.Equal(Color.Blue, back.Favorite);
            Assert.Equal("Main", back.Home.Street);
            Assert.Equal(7, back.Home.Number);
        }
    }
}
