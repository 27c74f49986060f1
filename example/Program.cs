/*
 * Builds a Customer whose Home and Billing point at the same Address and writes it with a fresh
 * SpcfXmlBinder to the file named by the only argument. It prints the raw XML, reads the file back
 * with a second binder and prints each field. The round trip covers escaping of markup characters
 * in text, an enum, an int array, an SpcfArrayList, an SpcfHashMap and shared references. Main
 * returns 2 on a wrong argument count and 0 after printing.
 */
using System;
using System.IO;
using Intuit.Spc.Foundations.Portability.Collections;
using Intuit.Spc.Foundations.Primary.Serialization;
using Intuit.Spc.Foundations.Primary.Xml;

namespace Example
{
    public enum Size { Small, Large }

    public class Address
    {
        public string Street { get; set; }
        public string City { get; set; }
    }

    public class Customer
    {
        public string Name { get; set; }
        public int Visits { get; set; }
        public double Balance { get; set; }
        public Size Size { get; set; }
        public Address Home { get; set; }
        public Address Billing { get; set; }
        public int[] Scores { get; set; }
        public SpcfArrayList<string> Tags { get; set; }
        public SpcfHashMap<string, int> Stock { get; set; }
    }

    /// <summary>
    /// Writes a small object graph to the file named on the command line, prints the XML, reads
    /// it back and prints what came back.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            // Exactly one argument is required; exit code 2 reports misuse before any file is
            // touched.
            if (args.Length != 1)
            {
                Console.Error.WriteLine("usage: dotnet run --project example -- FILE.xml");
                return 2;
            }

            // One Address instance is assigned to both Home and Billing, so the printout can show
            // whether the shared reference survives the round trip.
            Address home = new Address { Street = "1 Main St", City = "Springfield" };
            // Name holds &, < and >, so the written XML shows how text is escaped. Tags and Stock
            // come from the static CreateInstance factories, whose own type arguments, not object,
            // set the element types.
            Customer customer = new Customer
            {
                Name = "Ann & Co <ltd>", Visits = 3, Balance = 12.5, Size = Size.Large,
                Home = home, Billing = home, Scores = new[] { 7, 9 },
                Tags = SpcfArrayList<object>.CreateInstance<string>(),
                Stock = SpcfHashMap<object, object>.CreateInstance<string, int>()
            };
            customer.Tags.Add("gold");
            customer.Tags.Add("early");
            customer.Stock.Add("apples", 4);

            // Each call gets its own binder because a binder refuses a second Serialize or
            // Deserialize, as the error tests check.
            SpcfXmlBinder.CreateInstance().Serialize(new SpcfXmlFileWriter(args[0]), customer);
            Console.WriteLine(File.ReadAllText(args[0]));
            Console.WriteLine();

            // The cast assumes the file's root element is a Customer. The null resolver is cast to
            // ISpcfResolver to pick that Deserialize overload.
            Customer back = (Customer)SpcfXmlBinder.CreateInstance().Deserialize(new SpcfXmlFileReader(args[0]), (ISpcfResolver)null);
            Console.WriteLine("Name:    " + back.Name);
            Console.WriteLine("Visits:  " + back.Visits + ", Balance: " + back.Balance + ", Size: " + back.Size);
            Console.WriteLine("Home:    " + back.Home.Street + ", " + back.Home.City);
            // Prints True only if reading rebuilt one Address for both properties rather than two
            // copies.
            Console.WriteLine("Home and Billing are one instance: " + ReferenceEquals(back.Home, back.Billing));
            Console.WriteLine("Scores:  " + string.Join(", ", back.Scores));
            Console.WriteLine("Tags:    " + string.Join(", ", back.Tags));
            // Enumerating the map yields a freshly built SpcfPair per entry, in the order of the
            // underlying Dictionary.
            foreach (SpcfPair<string, int> pair in back.Stock)
            {
                Console.WriteLine("Stock:   " + pair.KeyItem + " = " + pair.ValueItem);
            }
            return 0;
        }
    }
}
