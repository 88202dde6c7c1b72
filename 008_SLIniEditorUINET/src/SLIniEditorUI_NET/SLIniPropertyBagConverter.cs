using System.ComponentModel;

namespace SLIniEditorUI_NET
{
    /// <summary>
    /// Lets the property grid list the bag's own properties, those the bag builds from the .slini
    /// files, rather than the members of the class.
    /// </summary>
    public class SLIniPropertyBagConverter : ExpandableObjectConverter
    {
    }
}
