using System;
using System.Reflection;

namespace StaticTablePlugin
{
    /// <summary>
    /// Helper to load assembly with anything code by bytes
    /// and return an object from it.
    /// </summary>
    public class AssemblyCreatorHelper : MarshalByRefObject
    {
        /// <summary>
        /// Keep loaded assembly.
        /// We must store an assembly to avoid unloading
        /// </summary>
        private Assembly _assembly;

        public AssemblyCreatorHelper() { }

        /// <summary>
        /// Create and return an object from the given bytes
        /// </summary>
        /// <param name="bytes"> bytes of assembly that contains a new object </param>
        /// <param name="typeName"> object type </param>
        /// <returns> Object from assembly </returns>
        public object Load(byte[] bytes, string typeName)
        {
            // Each call replaces the stored reference, but earlier assemblies stay loaded in this
            // AppDomain, because .NET Framework cannot unload an assembly by itself.
            _assembly = Assembly.Load(bytes);
            // GetType returns null for an unknown name, and CreateInstance then throws. The type
            // needs a public parameterless constructor.
            return Activator.CreateInstance(_assembly.GetType(typeName));
        }
    }
}
