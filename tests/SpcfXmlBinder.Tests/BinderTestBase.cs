using System;
using System.IO;
using Intuit.Spc.Foundations.Primary.Serialization;
using Intuit.Spc.Foundations.Primary.Xml;

namespace SpcfXmlBinder.Tests
{
    /// <summary>
    /// Gives each test its own file, written by one binder and read back by another.
    /// </summary>
    public abstract class BinderTestBase : IDisposable
    {
        protected readonly string Path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "spcf-" + Guid.NewGuid() + ".xml");

        protected SpcfXmlFileWriter Writer()
        {
            return new SpcfXmlFileWriter(Path);
        }

        protected SpcfXmlFileReader Reader()
        {
            return new SpcfXmlFileReader(Path);
        }

        protected string Xml()
        {
            return File.ReadAllText(Path);
        }

        /// <summary>
        /// Writes obj with one binder and reads it back with a new one.
        /// </summary>
        protected T RoundTrip<T>(T obj)
        {
            Intuit.Spc.Foundations.Primary.Serialization.SpcfXmlBinder.CreateInstance().Serialize(Writer(), obj);
            return (T)Intuit.Spc.Foundations.Primary.Serialization.SpcfXmlBinder.CreateInstance().Deserialize(Reader(), (ISpcfResolver)null);
        }

        public void Dispose()
        {
            File.Delete(Path);
        }
    }
}
