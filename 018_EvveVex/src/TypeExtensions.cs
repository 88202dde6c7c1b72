/*
 * Builds readable names from reflection types: the backtick arity suffix is cut from FullName, the
 * namespace and nesting prefix can be dropped, and generic arguments are rendered recursively
 * inside angle brackets, so a Dictionary of string to int becomes
 * System.Collections.Generic.Dictionary<System.String,System.Int32>.
 */
using System;
using System.Linq;

namespace Common
{
    public static class TypeExtensions
    {
        public static string TypeName(this Type type, bool nmspace = true, bool generic = true)
        {
            string n = type.FullName.FirstSplit('`');
            if (!nmspace)
                n = n.LastSplit('.').LastSplit('+');
            return type.IsGenericType && generic ? string.Format("{0}<{1}>", n, type.GetGenericArguments().TypeName(nmspace, true)) : n;
        }

        public static string MethodName(this System.Reflection.MethodInfo info, bool nmspace = true, bool generic = true)
        {
            return string.Format("{0}.{1}", TypeName(info.DeclaringType, nmspace, generic), info.Name);
        }

        public static string TypeName(this Type[] type, bool nmspace = true, bool generic = true)
        {
            return string.Join<string>(",", type.Select<Type, string>(t => t.TypeName(nmspace, generic)).ToArray());
        }

        public static string TypeName(this object obj)
        {
            return obj == null ? "" : obj.GetType().TypeName();
        }
    }
}
