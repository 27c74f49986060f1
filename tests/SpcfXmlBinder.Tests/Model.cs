/*
 * Declares the object model the binder tests serialize: classes with primitives, enums, nested
 * objects, and abstract, interface and base-typed properties. It also has arrays and Spcf
 * collections, plus helpers and caller-side resolvers. Make builds lists and maps through the
 * static CreateInstance factories and supplies one fixed SpcfCalendar. Catalog acts as an outside
 * store of Product objects, giving each an identity string or a link path and looking it up again.
 * The tagged-value types model a generic list API whose items exchange their tags as one
 * comma-joined string.
 */
namespace BinderTests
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

namespace BinderTests
{
    using System;
    using Intuit.Spc.Foundations.Portability;
    using Intuit.Spc.Foundations.Portability.Annotations.Serialization;
    using Intuit.Spc.Foundations.Portability.Collections;
    using Intuit.Spc.Foundations.Portability.Util;

    public class AllPrimitives
    {
        public string Text { get; set; }
        public int Int { get; set; }
        public long Long { get; set; }
        public short Short { get; set; }
        public byte Byte { get; set; }
        public float Float { get; set; }
        public double Double { get; set; }
        public bool Bool { get; set; }
        public char Char { get; set; }
        public Color Color { get; set; }
        public SpcfCalendar When { get; set; }
        public SpcfUniqueId Id { get; set; }
        /// <summary>
        /// Missing and NoAddress are left null in the tests, to check that null properties are not
        /// written.
        /// </summary>
        public string Missing { get; set; }
        public Address NoAddress { get; set; }
        /// <summary>
        /// The attribute keeps Secret out of the XML, so the tests expect it to come back null and
        /// its name to be absent from the output.
        /// </summary>
        [SpcfXmlBinderExcludeElement]
        public string Secret { get; set; }
    }

    /// <summary>
    /// Abstract, so a Shape-typed property can only be rebuilt if the binder records the runtime
    /// subclass.
    /// </summary>
    public abstract class Shape
    {
        public string Label { get; set; }
    }

    public class Circle : Shape
    {
        public double Radius { get; set; }
    }

    public class Square : Shape
    {
        public int Side { get; set; }
    }

    /// <summary>
    /// Its name starts with Spcf; the collection tests use it to check that such a name is still
    /// read as the caller's type.
    /// </summary>
    public class SpcfWidget : Shape
    {
        public int Parts { get; set; }
    }

    /// <summary>
    /// Used as a property type, so the binder must record which class implements it.
    /// </summary>
    public interface IPet
    {
        string Name { get; set; }
    }

    public class Dog : IPet
    {
        public string Name { get; set; }
        public bool Barks { get; set; }
    }

    public class Animal
    {
        public string Name { get; set; }
    }

    public class Cat : Animal
    {
        public int Lives { get; set; }
    }

    /// <summary>
    /// Key has a private setter and is set only through AssignKey; the tests expect it to be
    /// written once and restored on read.
    /// </summary>
    public class Entity
    {
        public string Key { get; private set; }

        public void AssignKey(string key)
        {
            Key = key;
        }
    }

    /// <summary>
    /// Inherits Key from Entity. This is the test model's type, not the example program's Customer,
    /// which lives in another namespace.
    /// </summary>
    public class Customer : Entity
    {
        public string Name { get; set; }
    }

    public class Zoo
    {
        public Shape Shape { get; set; }
        public IPet Pet { get; set; }
        public Animal Animal { get; set; }
        public Customer Keeper { get; set; }
    }

    public class Arrays
    {
        public int[] Numbers { get; set; }
        public Address[] Addresses { get; set; }
        public Shape[] Shapes { get; set; }
    }

    public class Collections
    {
        public SpcfArrayList<int> Ints { get; set; }
        public SpcfArrayList<Address> Addresses { get; set; }
        public SpcfHashMap<string, int> Counts { get; set; }
        public SpcfHashMap<string, Address> Places { get; set; }
        public Shape Widget { get; set; }
    }

    public class Values
    {
        public Color[] Colors { get; set; }
        public SpcfCalendar[] Dates { get; set; }
        public SpcfUniqueId[] Ids { get; set; }
        public SpcfArrayList<Color> ColorList { get; set; }
        public SpcfArrayList<SpcfCalendar> DateList { get; set; }
        public SpcfArrayList<SpcfUniqueId> IdList { get; set; }
        public SpcfHashMap<Color, SpcfCalendar> DateByColor { get; set; }
        public SpcfHashMap<string, SpcfUniqueId> IdByName { get; set; }
    }

    public static class Make
    {
        /// <summary>
        /// The object type argument of SpcfArrayList&lt;object&gt; only selects the static method;
        /// the result is a list of T. An empty params array gives an empty list.
        /// </summary>
        public static SpcfArrayList<T> List<T>(params T[] items)
        {
            SpcfArrayList<T> list = SpcfArrayList<object>.CreateInstance<T>();
            foreach (T item in items)
            {
                list.Add(item);
            }
            return list;
        }

        public static SpcfHashMap<K, V> Map<K, V>(K key, V value)
        {
            // Builds a map holding exactly one entry.
            SpcfHashMap<K, V> map = SpcfHashMap<object, object>.CreateInstance<K, V>();
            map.Add(key, value);
            return map;
        }

        /// <summary>
        /// A UTC time with 1234567 extra ticks, that is 0.1234567 seconds, so round trips must keep
        /// sub-second precision.
        /// </summary>
        public static SpcfCalendar When = SpcfCalendar.CreateInstance(new DateTime(2026, 12, 14, 10, 30, 15, DateTimeKind.Utc).AddTicks(1234567));
    }
}

namespace BinderTests
{
    using System.Collections.Generic;
    using Intuit.Spc.Foundations.Portability.Annotations.Serialization;
    using Intuit.Spc.Foundations.Portability.Collections;
    using Intuit.Spc.Foundations.Portability.Reflect;
    using Intuit.Spc.Foundations.Primary.Serialization;

    /// <summary>
    /// Holds several Address references and an Address array, so one instance can be reached by
    /// more than one path.
    /// </summary>
    public class Graph
    {
        public Address First { get; set; }
        public Address Second { get; set; }
        public Address[] All { get; set; }
        public Address Single { get; set; }
    }

    public class Prefilled
    {
        /// <summary>
        /// Each property starts with its own new Address, so Home and Work are never null on a
        /// fresh instance.
        /// </summary>
        public Address Home { get; set; } = new Address();
        public Address Work { get; set; } = new Address();
    }

    public class Product
    {
        public string Code { get; set; }
    }

    public class Order
    {
        /// <summary>
        /// Both properties carry SpcfXmlBinderResolve, the annotation type that Catalog's identity
        /// methods take as an argument.
        /// </summary>
        [SpcfXmlBinderResolve]
        public Product Item { get; set; }
        [SpcfXmlBinderResolve]
        public Product Again { get; set; }
    }

    public class Shop
    {
        public Product Featured { get; set; }
        public Product[] Shelf { get; set; }
        public SpcfArrayList<Product> Basket { get; set; }
        public SpcfHashMap<string, Product> ByName { get; set; }
    }

    /// <summary>
    /// Products known by code: the caller's side of ISpcfResolver and ISpcfLinkResolver.
    /// </summary>
    public class Catalog : ISpcfResolver, ISpcfLinkResolver
    {
        /// <summary>
        /// Keyed by code; Add with an existing code replaces the stored product.
        /// </summary>
        public readonly Dictionary<string, Product> Products = new Dictionary<string, Product>();

        public Product Add(string code)
        {
            Product product = new Product { Code = code };
            Products[code] = product;
            return product;
        }

        public string GetObjectIdentity(object o, SpcfClass type, SpcfXmlBinderResolve annotation)
        {
            // Expects a Product; any other object throws InvalidCastException.
            return ((Product)o).Code;
        }

        public object ResolveIdentity(string identity, SpcfClass type, SpcfXmlBinderResolve annotation)
        {
            // Throws KeyNotFoundException for a code that was never added.
            return Products[identity];
        }

        public string Resolve(object o)
        {
            Product product = o as Product;
            // Non-products give null; a product with code P1 gives /products/P1.
            return product == null ? null : "/products/" + product.Code;
        }

        public object Resolve(string xlink)
        {
            // Cuts off as many characters as the prefix has without checking them, so /products/P1
            // looks up P1. A string shorter than the prefix throws.
            return Products[xlink.Substring("/products/".Length)];
        }

        public object Resolve(string xlink, ISpcfObjectResolver objectResolver)
        {
            return Resolve(xlink);
        }
    }
}

namespace BinderTests
{
    using System.Collections;
    using System.Collections.Generic;
    using Intuit.Spc.Foundations.Portability.Collections;
    using Intuit.Spc.Foundations.Portability.Reflect;

    /// <summary>
    /// The caller's side of the deprecated tagged value list API.
    /// </summary>
    public interface ISpcfTaggedValueDataList<V, TV> : IEnumerable<TV>, ISpcfParameterizedType
    {
        void Add(TV taggedValue);
    }

    public class TaggedValue<V>
    {
        private List<string> mTags = new List<string>();

        public V Value { get; set; }
        public bool DefaultValue { get; set; }

        /// <summary>
        /// Tags are kept as a list but exchanged as one comma-joined string. Setting "a,b" gives
        /// tags a and b. Setting an empty string gives one empty tag, which AddTag would have
        /// refused. Setting null throws.
        /// </summary>
        public string TagString
        {
            get { return string.Join(",", mTags); }
            set { mTags = new List<string>(value.Split(',')); }
        }

        public void AddTag(string tag)
        {
            // Empty tags are skipped, so AddTag never adds blank entries to TagString.
            if (tag.Length > 0)
            {
                mTags.Add(tag);
            }
        }
    }

    /// <summary>
    /// A subclass with an extra Note property, used as the item type of TaggedHolder.Noted.
    /// </summary>
    public class NotedValue : TaggedValue<int>
    {
        public string Note { get; set; }
    }

    /// <summary>
    /// Keeps items in insertion order and reports V then TV as its type parameters through
    /// ISpcfParameterizedType.
    /// </summary>
    public class TaggedList<V, TV> : ISpcfTaggedValueDataList<V, TV>
    {
        private List<TV> mItems = new List<TV>();
        private SpcfClass[] mTypeParams = new SpcfClass[] { SpcfClass.CreateInstance(typeof(V)), SpcfClass.CreateInstance(typeof(TV)) };

        public void Add(TV taggedValue)
        {
            mItems.Add(taggedValue);
        }

        public TV GetItem(int index)
        {
            return mItems[index];
        }

        public IEnumerator<TV> GetEnumerator()
        {
            return mItems.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        SpcfClass[] ISpcfParameterizedType.TypeParams
        {
            get { return mTypeParams; }
            set { mTypeParams = value; }
        }
    }

    public class TaggedHolder
    {
        public TaggedList<string, TaggedValue<string>> Prices { get; set; }
        public TaggedList<int, NotedValue> Noted { get; set; }
    }
}
