using System;
using System.Reflection;

namespace Intuit.Spc.Foundations.Portability.Reflect
{
    /// <summary>
    /// A property of a class.
    /// </summary>
    public class SpcfProperty
    {
        private PropertyInfo mProperty;

        internal SpcfProperty(PropertyInfo property)
        {
            mProperty = property;
        }

        public string Name
        {
            get { return mProperty.Name; }
        }

        public SpcfClass PropertyType
        {
            get { return SpcfClass.CreateInstance(mProperty.PropertyType); }
        }

        public bool CanRead()
        {
            return mProperty.CanRead;
        }

        public bool CanWrite()
        {
            return mProperty.CanWrite;
        }

        /// <summary>
        /// The getter; a non-public one too when nonPublic is true. Throws
        /// SpcfClassNoSuchMethodException when there is none.
        /// </summary>
        public SpcfMethod GetGetMethod(bool nonPublic)
        {
            MethodInfo getter = mProperty.GetGetMethod(nonPublic);
            if (getter == null)
            {
                throw new SpcfClassNoSuchMethodException("No getter for property " + Name);
            }
            return new SpcfMethod(getter);
        }

        public object GetValue(object obj, object[] index)
        {
            return mProperty.GetValue(obj, index);
        }

        public void SetValue(object obj, object value)
        {
            mProperty.SetValue(obj, value);
        }

        /// <summary>
        /// The attribute of the given type on this property, or null when it has none.
        /// </summary>
        public SpcfAnnotation GetAnnotation(Type annotationType)
        {
            Attribute attribute = Attribute.GetCustomAttribute(mProperty, annotationType);
            return attribute == null ? null : new SpcfAnnotation(attribute);
        }
    }
}
