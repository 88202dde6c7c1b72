/*
 * Tests loading a user's C# file through RoslynHelper. A class that implements
 * IAppearanceTypeSelector yields a selector that maps the selected player's values to an
 * appearance type. Compile errors, a class without the interface and a missing file each make
 * TryLoadFile return a non-null message.
 */
using System.Collections.Generic;
using System.IO;
using StaticTablePlugin;
using Xunit;

// The appearance type chosen by the user's C# script from the selected player's values.
public class RoslynHelperTests
{
    static string Script(string source)
    {
        // A random file name keeps the scripts of different tests apart.
        var file = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".cs");
        File.WriteAllText(file, source);
        return file;
    }

    [Fact]
    public void ScriptChoosesAppearanceType()
    {
        var file = Script(@"using System; using StaticTablePlugin;
public class Selector : MarshalByRefObject, IAppearanceTypeSelector
{
    public string GetAppearanceType(GameModel model) => model.SelectedPlayerParams[""Position""] == ""G"" ? ""Goalie"" : """";
}");
        using (var helper = new RoslynHelper())
        {
            // A null result from LoadFile means the script loaded.
            Assert.Null(helper.LoadFile(file));
            var player = new Dictionary<string, string> { { "Position", "G" } };
            Assert.Equal("Goalie", helper.AppearanceTypeSelector.GetAppearanceType(new GameModel(player, null, null, null)));
        }
    }

    [Fact]
    public void ScriptErrorsAreReported()
    {
        // A syntax error is reported with a compiler code starting with CS, and a class lacking
        // the interface is reported by naming IAppearanceTypeSelector.
        Assert.Contains("CS", RoslynHelper.TryLoadFile(Script("public class Selector { int x = ; }")));
        Assert.Contains("IAppearanceTypeSelector", RoslynHelper.TryLoadFile(Script("public class Selector { }")));
        Assert.NotNull(RoslynHelper.TryLoadFile(Path.Combine(Path.GetTempPath(), "absent-script.cs")));
    }
}
