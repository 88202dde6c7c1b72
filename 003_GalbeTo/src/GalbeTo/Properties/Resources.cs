/*
 * Gives lazy access to the assembly's embedded resources: the ResourceManager is built on the
 * first read of its property and cached in a static field, while Culture holds an override that
 * stays null until set, in which case lookups use the current UI culture.
 */
namespace GalbeTo.Properties
{
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "15.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    internal class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal Resources()
        {
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                // The check is not locked, so two threads racing on first use can each build a
                // manager; either works, and the last assignment is the one kept.
                if (resourceMan == null)
                {
                    // The base name must match the embedded resource name; after a namespace or
                    // file rename, lookups throw MissingManifestResourceException.
                    resourceMan = new global::System.Resources.ResourceManager("GalbeTo.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture
        {
            get
            {
                return resourceCulture;
            }
            set
            {
                resourceCulture = value;
            }
        }
    }
}
