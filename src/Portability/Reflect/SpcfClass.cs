using System;
using System.Collections.Generic;
using System.Reflection;

namespace Intuit.Spc.Foundations.Portability.Reflect
{
    /// <summary>
    /// A class type, with the reflection calls the binder makes on it.
    /// </summary>
    public class SpcfClass
    {
        private const BindingFlags PublicInstance = BindingFlags.Public | BindingFlags.Instance;

        private Type mType;
        private SpcfClass[] mSpcfTypeParameters;

        private SpcfClass(Type type)
        {
            mType = type;
        }

        public static SpcfClass CreateInstance(Type type)
        {
            return new SpcfClass(type);
        }

        /// <summary>
        /// The class of the object's runtime type.
        /// </summary>
        public static SpcfClass CreateInstance(object obj)
        {
            return new SpcfClass(obj.GetType());
        }

        /// <summary>
        /// Loads a type by name; an empty assembly name means the name is assembly qualified or
        /// names a type of the core library.
        /// </summary>
        public static Type GetType(string assemblyName, string typeName, bool throwOnError)
        {
            if (assemblyName != null && assemblyName.Length > 0)
            {
                typeName = typeName + ", " + assemblyName;
            }
            return Type.GetType(typeName, throwOnError);
        }

        public static string GetTypeAssemblyQualifiedName(Type type)
        {
            return type.AssemblyQualifiedName;
        }

        /// <summary>
        /// True when a value of type 'from' can be held by type 'to'.
        /// </summary>
        public static bool AreAssignable(Type to, Type from)
        {
            return to.IsAssignableFrom(from);
        }

        public Type EncapsulatedType
        {
            get { return mType; }
        }

        public string SimpleName
        {
            get { return mType.Name; }
        }

        public string FullName
        {
            get { return mType.FullName; }
        }

        public override string ToString()
        {
            return mType.ToString();
        }

        /// <summary>
        /// Equal to an SpcfClass or a Type that stands for the same type.
        /// </summary>
        public override bool Equals(object obj)
        {
            SpcfClass other = obj as SpcfClass;
            return mType == (other != null ? other.mType : obj as Type);
        }

        public override int GetHashCode()
        {
            return mType.GetHashCode();
        }

        public bool IsAbstract()
        {
            return mType.IsAbstract;
        }

        public bool IsGenericType()
        {
            return mType.IsGenericType;
        }

        public bool IsPrimitive()
        {
            return mType.IsPrimitive;
        }

        public bool IsEnum()
        {
            return mType.IsEnum;
        }

        public bool IsArray()
        {
            return mType.IsArray;
        }

        public bool IsInterface()
        {
            return mType.IsInterface;
        }

        public bool IsSameOrSubclassOf(Type type)
        {
            return mType == type || mType.IsSubclassOf(type);
        }

        /// <summary>
        /// The names of the generic arguments, one per argument.
        /// </summary>
        public string[] TypeParameters
        {
            get
            {
                Type[] arguments = mType.GetGenericArguments();
                string[] names = new string[arguments.Length];
                for (int i = 0; i < arguments.Length; i++)
                {
                    names[i] = arguments[i].ToString();
                }
                return names;
            }
        }

        /// <summary>
        /// The type parameters an instance of this class is to carry.
        /// </summary>
        public SpcfClass[] SpcfTypeParameters
        {
            get { return mSpcfTypeParameters; }
            set { mSpcfTypeParameters = value; }
        }

        public SpcfClass[] Interfaces
        {
            get { return Array.ConvertAll(mType.GetInterfaces(), CreateInstance); }
        }

        /// <summary>
        /// The public methods, static and instance, inherited ones included.
        /// </summary>
        public SpcfMethod[] Methods
        {
            get { return Array.ConvertAll(mType.GetMethods(), method => new SpcfMethod(method)); }
        }

        /// <summary>
        /// The public instance properties; inherited ones too when inherited is true.
        /// </summary>
        public SpcfProperty[] GetProperties(bool inherited)
        {
            return Array.ConvertAll(mType.GetProperties(Flags(inherited)), property => new SpcfProperty(property));
        }

        /// <summary>
        /// Throws SpcfClassNoSuchMethodException when there is no such public property.
        /// </summary>
        public SpcfProperty GetProperty(string name)
        {
            return GetProperty(name, true);
        }

        public SpcfProperty GetProperty(string name, bool inherited)
        {
            PropertyInfo property = mType.GetProperty(name, Flags(inherited));
            if (property == null)
            {
                throw new SpcfClassNoSuchMethodException("No property " + name + " in " + FullName);
            }
            return new SpcfProperty(property);
        }

        public bool HasProperty(string name, bool inherited)
        {
            return mType.GetProperty(name, Flags(inherited)) != null;
        }

        /// <summary>
        /// The public properties declared on a base class with a private accessor, taken from
        /// the declaring class so that the private accessor can be used.
        /// </summary>
        public SpcfProperty[] AncestorPropertiesWithPrivateAccessor
        {
            get
            {
                List<SpcfProperty> result = new List<SpcfProperty>();
                for (Type type = mType.BaseType; type != null; type = type.BaseType)
                {
                    foreach (PropertyInfo property in type.GetProperties(PublicInstance | BindingFlags.DeclaredOnly))
                    {
                        if (IsPrivate(property.GetGetMethod(true)) || IsPrivate(property.GetSetMethod(true)))
                        {
                            result.Add(new SpcfProperty(property));
                        }
                    }
                }
                return result.ToArray();
            }
        }

        public bool HasAncestorPropertyWithPrivateAccessor(string name)
        {
            return GetAncestorPropertyWithPrivateAccessor(name) != null;
        }

        /// <summary>
        /// Null when no base class declares such a property.
        /// </summary>
        public SpcfProperty GetAncestorPropertyWithPrivateAccessor(string name)
        {
            foreach (SpcfProperty property in AncestorPropertiesWithPrivateAccessor)
            {
                if (property.Name.Equals(name))
                {
                    return property;
                }
            }
            return null;
        }

        /// <summary>
        /// A static or instance method of this class taking the given types; non-public ones too
        /// when nonPublic is true. Throws SpcfClassNoSuchMethodException when there is none.
        /// </summary>
        public SpcfMethod GetMethod(string name, bool nonPublic, Type[] types)
        {
            return Found(FindMethod(mType, name, nonPublic, types, BindingFlags.Default), name);
        }

        public SpcfMethod GetMethod(string name, Type[] types)
        {
            return GetMethod(name, false, types);
        }

        /// <summary>
        /// Like GetMethod, but looks in this class and then in each base class in turn, so that
        /// a private method of a base class is found too.
        /// </summary>
        public SpcfMethod GetMethodInHierarchy(string name, Type[] types, bool nonPublic)
        {
            MethodInfo method = null;
            for (Type type = mType; method == null && type != null; type = type.BaseType)
            {
                method = FindMethod(type, name, nonPublic, types, BindingFlags.DeclaredOnly);
            }
            return Found(method, name);
        }

        /// <summary>
        /// Calls the constructor taking the given types; a value type is made with no arguments
        /// too.
        /// </summary>
        public object CreateInstanceOfEncapsulatedClass(object[] args, Type[] types)
        {
            if (types.Length == 0 && mType.IsValueType)
            {
                return Activator.CreateInstance(mType);
            }
            ConstructorInfo constructor = mType.GetConstructor(types);
            if (constructor == null)
            {
                throw new SpcfClassNoSuchMethodException("No public constructor of " + FullName + " takes the given types");
            }
            return constructor.Invoke(args);
        }

        private static MethodInfo FindMethod(Type type, string name, bool nonPublic, Type[] types, BindingFlags extra)
        {
            BindingFlags flags = BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static | extra;
            if (nonPublic)
            {
                flags |= BindingFlags.NonPublic;
            }
            return type.GetMethod(name, flags, null, types, null);
        }

        private SpcfMethod Found(MethodInfo method, string name)
        {
            if (method == null)
            {
                throw new SpcfClassNoSuchMethodException("No method " + name + " in " + FullName);
            }
            return new SpcfMethod(method);
        }

        private static BindingFlags Flags(bool inherited)
        {
            return inherited ? PublicInstance : PublicInstance | BindingFlags.DeclaredOnly;
        }

        private static bool IsPrivate(MethodInfo accessor)
        {
            return accessor != null && accessor.IsPrivate;
        }
    }
}
