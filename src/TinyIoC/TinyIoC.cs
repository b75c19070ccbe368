/*
 * Declares a marker attribute for constructors and a set of extension methods on Type. The
 * attribute can appear once per constructor and is not inherited by derived types. Each extension
 * method returns the Type property of the same name unchanged, so callers can use method-call
 * syntax for these checks.
 */
#region

using System;
using System.Reflection;
using System.Linq.Expressions;

#endregion

namespace TinyIoC
{
    [AttributeUsage(System.AttributeTargets.Constructor, Inherited = false, AllowMultiple = false)]
    public sealed class TinyIoCConstructorAttribute : Attribute
    {
        public TinyIoCConstructorAttribute()
        {
        }
    }

    /// <summary>
    /// A call such as type.IsClass() binds to these methods because a property cannot be invoked
    /// with parentheses.
    /// </summary>
    static class ReverseTypeExtender
    {
        public static bool IsClass(this Type type)
        {
            return type.IsClass;
        }

        public static bool IsAbstract(this Type type)
        {
            return type.IsAbstract;
        }

        public static bool IsInterface(this Type type)
        {
            return type.IsInterface;
        }

        public static bool IsPrimitive(this Type type)
        {
            return type.IsPrimitive;
        }

        public static bool IsValueType(this Type type)
        {
            return type.IsValueType;
        }

        public static bool IsGenericType(this Type type)
        {
            return type.IsGenericType;
        }

        public static bool IsGenericParameter(this Type type)
        {
            return type.IsGenericParameter;
        }

        public static bool IsGenericTypeDefinition(this Type type)
        {
            return type.IsGenericTypeDefinition;
        }

        /// <summary>
        /// Returns null for System.Object and for interfaces, as Type.BaseType does.
        /// </summary>
        public static Type BaseType(this Type type)
        {
            return type.BaseType;
        }

        public static Assembly Assembly(this Type type)
        {
            return type.Assembly;
        }
    }
}
