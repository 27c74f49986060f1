namespace SpcfXmlBinder.Tests
{
    public enum Color { Red, Green, Blue }

    public class Address
    {
        public string Street { get; set; }
        public int Number { get; set; }
    }

    public class Person
    {
        public string Name { get; set; }
        public int Age { get; set; }
        public bool Active { get; set; }
        public Color Favorite { get; set; }
        public Address Home { get; set; }
    }
}
