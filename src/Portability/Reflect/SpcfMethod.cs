/*
 * Wraps a reflection MethodInfo and exposes its name, its invocation, and its return and parameter
 * types as SpcfClass values.
 */
using System;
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
            // Passes straight to MethodInfo.Invoke, so an exception thrown by the target arrives
            // wrapped in TargetInvocationException.
            return mMethod.Invoke(obj, args);
        }

        public SpcfClass ReturnType
        {
            get { return SpcfClass.CreateInstance(mMethod.ReturnType); }
        }

        public SpcfClass[] ParameterTypes
        {
            // Builds a new array on every access, with one SpcfClass per parameter in declaration
            // order.
            get { return Array.ConvertAll(mMethod.GetParameters(), parameter => SpcfClass.CreateInstance(parameter.ParameterType)); }
        }
    }
}
