using System;
using System.IO;
using System.Linq;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;

namespace StaticTablePlugin
{
    /// <summary>
    /// Compiles the user's appearance type script (a C# file with a public class that implements
    /// IAppearanceTypeSelector) and creates that class in an application domain of its own, which
    /// Dispose unloads. The class is called across the domain, so it derives from MarshalByRefObject.
    /// </summary>
    public class RoslynHelper : IDisposable
    {
        private AppDomain _domain;

        public IAppearanceTypeSelector AppearanceTypeSelector { get; private set; }

        /// <summary>
        /// Compiles the file and returns the errors as text, or null when it compiles.
        /// </summary>
        public static string TryLoadFile(string fileName)
        {
            byte[] assembly;
            string typeName;
            return Compile(fileName, out assembly, out typeName);
        }

        /// <summary>
        /// Compiles the file and creates its selector. Returns the errors as text, or null.
        /// </summary>
        public string LoadFile(string fileName)
        {
            byte[] assembly;
            string typeName;
            var errors = Compile(fileName, out assembly, out typeName);
            if (errors != null)
                return errors;
            Unload();
            _domain = AppDomain.CreateDomain("AppearanceTypeSelection", null,
                new AppDomainSetup { ApplicationBase = Path.GetDirectoryName(typeof(RoslynHelper).Assembly.Location) });
            var creator = (AssemblyCreatorHelper)_domain.CreateInstanceAndUnwrap(typeof(AssemblyCreatorHelper).Assembly.FullName, typeof(AssemblyCreatorHelper).FullName);
            AppearanceTypeSelector = creator.Load(assembly, typeName) as IAppearanceTypeSelector;
            return AppearanceTypeSelector == null ? "The class " + typeName + " can't be used from the plug-in" : null;
        }

        private static string Compile(string fileName, out byte[] assembly, out string typeName)
        {
            assembly = null;
            typeName = null;
            string source;
            try
            {
                source = File.ReadAllText(fileName);
            }
            catch (Exception e)
            {
                return e.Message;
            }
            var tree = CSharpSyntaxTree.ParseText(source, path: fileName);
            var references = new[] { typeof(object), typeof(Uri), typeof(Enumerable), typeof(IAppearanceTypeSelector) }
                .Select(t => MetadataReference.CreateFromFile(t.Assembly.Location));
            var compilation = CSharpCompilation.Create("AppearanceTypeSelection" + Guid.NewGuid().ToString("N"), new[] { tree }, references,
                new CSharpCompilationOptions(OutputKind.DynamicallyLinkedLibrary));
            var selector = compilation.GetTypeByMetadataName(typeof(IAppearanceTypeSelector).FullName);
            var type = compilation.GetSymbolsWithName(n => true, SymbolFilter.Type).OfType<INamedTypeSymbol>()
                .FirstOrDefault(t => !t.IsAbstract && t.AllInterfaces.Contains(selector));
            using (var stream = new MemoryStream())
            {
                var result = compilation.Emit(stream);
                var errors = result.Diagnostics.Where(d => d.Severity == DiagnosticSeverity.Error).Select(d => d.ToString()).ToList();
                if (errors.Count == 0 && type == null)
                    errors.Add("There is no class that implements " + selector.Name);
                if (errors.Count > 0)
                    return string.Join(Environment.NewLine, errors);
                assembly = stream.ToArray();
                typeName = type.ToDisplayString(SymbolDisplayFormat.FullyQualifiedFormat).Replace("global::", "");
                return null;
            }
        }

        private void Unload()
        {
            AppearanceTypeSelector = null;
            if (_domain != null)
                AppDomain.Unload(_domain);
            _domain = null;
        }

        public void Dispose()
        {
            Unload();
        }
    }
}
