/*
 * Defines the exception for XML binder failures within the portability module's error scheme. Each
 * constructor only forwards to the base exception; the parameterless and id-only forms supply a
 * default message looked up once from the XmlBinder error id, and the SpcfPortabilityError
 * override tags every instance with the XmlBinder error kind.
 */
using System;
using System.Runtime.Serialization;
using Intuit.Spc.Foundations.Portability;

namespace Intuit.Spc.Foundations.Primary.Serialization
{
    [Serializable]
    public class SpcfXmlBinderException : SpcfPortabilityModuleException
    {
        private const long serialVersionUID = -7449612970363146137L;

        /// <summary>
        /// This deserialization constructor pairs with GetObjectData; the class adds no state of
        /// its own, so the base restores everything.
        /// </summary>
        public SpcfXmlBinderException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
        }

        /// <summary>
        /// This is computed once when the type initializes, before any instance constructor runs,
        /// so every default-message constructor shares the same text.
        /// </summary>
        private static string sMessage = SpcfPortabilityModuleException.GetDefaultMessage(SpcfPortabilityErrorEnum.XmlBinder.Id);

        public SpcfXmlBinderException()
          : base(sMessage)
        {
        }

        public SpcfXmlBinderException(string message)
          : base(message)
        { }

        public SpcfXmlBinderException(string message, Exception e)
          : base(message, e)
        { }

        public SpcfXmlBinderException(Exception e)
          : base(e)
        { }

        // applicationId, architecture, and module must be specified
        public SpcfXmlBinderException(int applicationId, int architectureId, int moduleId)
          : base(sMessage, applicationId, architectureId, moduleId)
        { }

        public SpcfXmlBinderException(string message, int applicationId, int architectureId, int moduleId)
          : base(message, applicationId, architectureId, moduleId)
        { }

        public SpcfXmlBinderException(string message, Exception e, int applicationId, int architectureId, int moduleId)
          : base(message, e, applicationId, architectureId, moduleId)
        { }

        public SpcfXmlBinderException(Exception e, int applicationId, int architectureId, int moduleId)
          : base(e, applicationId, architectureId, moduleId)
        { }

        /// <summary>
        /// This is fixed per class, so each instance reports XmlBinder regardless of which
        /// constructor built it.
        /// </summary>
        protected override SpcfPortabilityErrorEnum SpcfPortabilityError
        {
            get { return SpcfPortabilityErrorEnum.XmlBinder; }
        }
    }
}
