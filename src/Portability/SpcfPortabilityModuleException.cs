using System;
using System.Runtime.Serialization;

namespace Intuit.Spc.Foundations.Portability
{
    /// <summary>
    /// Base of the exceptions raised by the portability modules. The application, architecture
    /// and module ids, when given, travel with the exception when it is serialized.
    /// </summary>
    [Serializable]
    public abstract class SpcfPortabilityModuleException : Exception
    {
        private int mApplicationId;
        private int mArchitectureId;
        private int mModuleId;

        protected SpcfPortabilityModuleException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            mApplicationId = info.GetInt32("ApplicationId");
            mArchitectureId = info.GetInt32("ArchitectureId");
            mModuleId = info.GetInt32("ModuleId");
        }

        protected SpcfPortabilityModuleException(string message)
            : base(message)
        {
        }

        protected SpcfPortabilityModuleException(string message, Exception e)
            : base(message, e)
        {
        }

        protected SpcfPortabilityModuleException(Exception e)
            : base(e.Message, e)
        {
        }

        protected SpcfPortabilityModuleException(string message, int applicationId, int architectureId, int moduleId)
            : this(message, null, applicationId, architectureId, moduleId)
        {
        }

        protected SpcfPortabilityModuleException(string message, Exception e, int applicationId, int architectureId, int moduleId)
            : base(message, e)
        {
            mApplicationId = applicationId;
            mArchitectureId = architectureId;
            mModuleId = moduleId;
        }

        protected SpcfPortabilityModuleException(Exception e, int applicationId, int architectureId, int moduleId)
            : this(e.Message, e, applicationId, architectureId, moduleId)
        {
        }

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            info.AddValue("ApplicationId", mApplicationId);
            info.AddValue("ArchitectureId", mArchitectureId);
            info.AddValue("ModuleId", mModuleId);
        }

        /// <summary>
        /// The message of an exception raised with no text of its own.
        /// </summary>
        public static string GetDefaultMessage(int id)
        {
            return "Portability module error " + id + ".";
        }

        /// <summary>
        /// The error kind of the module that raised the exception.
        /// </summary>
        protected abstract SpcfPortabilityErrorEnum SpcfPortabilityError { get; }
    }
}
