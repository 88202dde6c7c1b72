using System;

namespace Common
{
    public static class CastExtensions
    {
        // As<T> - syntactic T-cast helper, (T)value -> value.As<T>()
        public static T As<T>(this object value) where T : class
        {
            return value as T;
        }

        // DoIf<T> - syntactic value is T action helper, (T)value -> value.DoIf<T>(action)
        public static bool DoIf<T>(this object value, Action<T> action)
        {
            // A null value never matches, so the action is not run for null.
            if (!(value is T))
                return false;
            action((T)value);
            return true;
        }
    }
}
