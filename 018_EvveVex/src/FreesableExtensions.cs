using System.Windows;

namespace Common
{
    public static class FreesableExtensions
    {
        /// <summary>
        /// Performs T.Freeze operation and returns the same T instance.
        /// </summary>
        public static T Freezed<T>(this T value) where T : Freezable
        {
            // After freezing, the object can no longer be modified, and the same instance is
            // returned for chaining.
            value.Freeze();
            return value;
        }
    }
}
