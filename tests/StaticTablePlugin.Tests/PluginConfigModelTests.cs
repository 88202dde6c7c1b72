/*
 * Checks that PluginConfigModel survives Save and Load through an XmlElement. Every public
 * property except Id and Replaces is compared by reflection, and Replaces is checked by key. Clone
 * must keep the Id and give the copy its own Replaces dictionary. The second test feeds Load bad
 * and duplicate values and expects defaults, with the first of the duplicates kept.
 */
using System.Xml;
using StaticTablePlugin;
using Xunit;

// The plug-in's settings as the host saves them into its project and loads them back.
public class PluginConfigModelTests
{
    /// <summary>
    /// A bare element named Plugin, never appended to its document, serves as both the target of
    /// Save and the source of Load.
    /// </summary>
    static XmlElement NewElement() => new XmlDocument().CreateElement("Plugin");

    [Fact]
    public void SettingsSavedToXmlLoadBackAndClone()
    {
        var model = new PluginConfigModel
        {
            Title = "Scorers", XamlFile = "layout.xaml", XamlCellFile = "cell.xaml", GroupsFile = "groups.xml",
            DatabaseAddr = "game.xml", UseGroups = true, UsePlayerSelection = true, MaxPlayersCount = 3,
            UseCSV = true, CSVFile = "values.csv", Delimiter = ";", Quote = "'", UseReplaces = true,
            ReplacesFile = "replaces.xml", UseAppearanceTypeSelection = true, AppearanceTypeSelectionFile = "type.cs",
            UseSQL = true, SQLConfigFile = "sql.xml", ShowPreview = true, ShowRuntimeConfigurationOnStart = true
        };
        model.Replaces.Add("Team_1_Name", "Home");
        var element = NewElement();
        model.Save(element);

        var loaded = new PluginConfigModel();
        loaded.Load(element);
        // Id is excluded, so Load is not expected to restore the saved Id.
        foreach (var property in typeof(PluginConfigModel).GetProperties())
            if (property.Name != nameof(PluginConfigModel.Id) && property.Name != nameof(PluginConfigModel.Replaces))
                Assert.Equal(property.GetValue(model), property.GetValue(loaded));
        Assert.Equal("Home", loaded.Replaces["Team_1_Name"]);

        var clone = (PluginConfigModel)loaded.Clone();
        Assert.Equal(loaded.Id, clone.Id);
        Assert.Equal("layout.xaml", clone.XamlFile);
        // Changing the clone's entry must leave the original at Home, so Clone must copy the
        // dictionary rather than share it.
        clone.Replaces["Team_1_Name"] = "Guest";
        Assert.Equal("Home", loaded.Replaces["Team_1_Name"]);
    }

    [Fact]
    public void MissingOrBadValuesFallBackToDefaults()
    {
        var element = NewElement();
        // A count of -2 is expected to load as 1, and a flag written as "1" is expected to load as
        // false.
        element.SetAttribute("MaxPlayersCount", "-2");
        element.SetAttribute("UseGroups", "1");
        var replace = element.OwnerDocument.CreateElement("Replace");
        replace.SetAttribute("Key", "A");
        replace.SetAttribute("Value", "first");
        element.AppendChild(replace);
        // A second Replace element with the same key A; Load must keep the first value, not the
        // later one.
        var again = (XmlElement)replace.CloneNode(true);
        again.SetAttribute("Value", "second");
        element.AppendChild(again);

        var model = new PluginConfigModel();
        model.Load(element);

        Assert.Equal(1u, model.MaxPlayersCount);
        Assert.False(model.UseGroups);
        // With no DatabaseAddr, Delimiter or Quote attribute, Load falls back to the manager's
        // default address, a comma and a double quote.
        Assert.Equal(TablesManagerNS.TablesManager.s_databaseAddrDefault, model.DatabaseAddr);
        Assert.Equal(",", model.Delimiter);
        Assert.Equal("\"", model.Quote);
        Assert.Equal("first", model.Replaces["A"]);
    }
}
