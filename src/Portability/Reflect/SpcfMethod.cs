using System.Reflection;

namespace Intuit.Spc.Foundations.Portability.Reflect
{
    /// <summary>
    /// A method of a class.
    /// </summary>
    public class SpcfMethod
    {
        private MethodInfo mMethod;

        internal SpcfMethod(MethodInfo method)
        {
            mMethod = method;
        }

        public string Name
        {
            get { return mMethod.Name; }
        }

        public object Invoke(object obj, object[] args)
        {
            return mMethod.Invoke(obj, args);
        }

        public SpcfClass ReturnType
        {
            get { return SpcfClass.CreateInstance(mMethod.ReturnType); }
        }

        public SpcfClass[] ParameterTypes
        {
            get
            {
                ParameterInfo[] parameters = mMethod.GetParameters();
                SpcfClass[] result = new SpcfClass[parameters.Length];
                for (int i = 0; i < parameters.Length; i++)
                {
                    result[i] = SpcfClass.CreateInstance(parameters[i].ParameterType);
                }
                return result;
            }
        }
    }
}
