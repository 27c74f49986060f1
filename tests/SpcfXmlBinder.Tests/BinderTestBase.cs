using System;
using System.IO;
using Intuit.Spc.Foundations.Portability.Reflect;
using Intuit.Spc.Foundations.Primary.Serialization;
using Intuit.Spc.Foundations.Primary.Xml;

namespace BinderTests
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
        /// Writes obj with one binder and reads it back with a new one, giving the root class
        /// when withClass is true.
        /// </summary>
        protected T RoundTrip<T>(T obj, bool withClass = false)
        {
            Binder().Serialize(Writer(), obj);
            if (withClass)
            {
                return (T)Binder().Deserialize(Reader(), SpcfClass.CreateInstance(obj.GetType()), (ISpcfResolver)null);
            }
            return (T)Binder().Deserialize(Reader(), (ISpcfResolver)null);
        }

        protected static SpcfXmlBinder Binder()
        {
            return SpcfXmlBinder.CreateInstance();
        }

        public void Dispose()
        {
            File.Delete(Path);
        }
    }
}
