using Intuit.Spc.Foundations.Portability;
using Intuit.Spc.Foundations.Primary.Xml;
using Intuit.Spc.Foundations.PrimarySpecific.Serialization;

namespace Intuit.Spc.Foundations.Primary.Serialization
{
    /// <summary>
    /// Factory for obtaining instances of the SpcfXmlBinder.
    /// </summary>
    public abstract class SpcfXmlBinderFactory
    {
        /// <summary>
        /// The current active instance of the xml binder factory.
        /// </summary>
        public static SpcfXmlBinderFactory Instance
        {
            // Null until an implementation assigns sFactory during static initialization.
            get { return sFactory; }
        }

        /// <summary>
        /// Created an xml binder.
        /// </summary>
        /// <returns>An instantiated xml binder.</returns>
        public abstract SpcfXmlBinder CreateXmlBinder();

        /// <summary>
        /// Creates an empty default namespace resolver.
        /// </summary>
        /// <returns>Creates an empty default namespace resolver.</returns>
        public abstract SpcfXmlDefaultNamespaceResolver CreateDefaultNamespaceResolver();

        /// <summary>
        /// Protected constructor for the singleton class.
        /// </summary>
        protected SpcfXmlBinderFactory()
        {
        }

        /// <summary>
        /// Reading Instance first runs this static constructor, which calls the implementation's
        /// Initialize to set up sFactory.
        /// </summary>
        static SpcfXmlBinderFactory()
        {
            try
            {
                SpcfXmlBinderFactoryImpl.Initialize();
            }
            catch (System.Exception e)
            {
                // A failure during setup surfaces as an invalid factory state, and since it is
                // thrown from a static constructor the runtime wraps it in a type initialization
                // exception, so the type cannot be used for the rest of the process.
                throw new SpcfInvalidFactoryStateException(e);

            }
        }

        protected static SpcfXmlBinderFactory sFactory;

    }
}
