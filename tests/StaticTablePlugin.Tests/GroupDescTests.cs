using System.Xml.Linq;
using StaticTablePlugin;
using Xunit;

// The groups file that decides which players go into which fields of the layout, and how
// they are sorted there.
public class GroupDescTests
{
    static GroupDesc Load(string xml)
    {
        var group = new GroupDesc();
        group.Load(XElement.Parse(xml));
        return group;
    }

    [Fact]
    public void GroupReadsRangeFilterAndSorting()
    {
        var group = Load("<Group Min='6' Max='10' ColumnName='Position' ColumnValue='D|F' Sorted='-1' SortedStartPos='-3' SortByInt='Number' SortByStr='Name'/>");
        Assert.Equal(6, group.Min);
        Assert.Equal(10, group.Max);
        Assert.Equal("Position", group.ColumnName);
        Assert.Equal("D|F", group.ColumnValue);
        Assert.Equal(-1, group.Sorted);
        Assert.Equal(0, group.SortedStartPos);
        Assert.Equal("Number", group.SortByInt);
        Assert.Null(group.SortByStr);

        // Sorted by the filter column itself: no value and no sort columns are needed
        group = Load("<Group Min='1' Max='5' ColumnName='Number' Sorted='1'/>");
        Assert.Equal("", group.ColumnValue);
        Assert.Equal("", group.SortByInt);
        Assert.Equal("", group.SortByStr);
    }

    [Theory]
    [InlineData("<Group Max='5' ColumnName='Number' ColumnValue='1'/>")]
    [InlineData("<Group Min='x' Max='5' ColumnName='Number' ColumnValue='1'/>")]
    [InlineData("<Group Min='1' Max='5' ColumnValue='1'/>")]
    [InlineData("<Group Min='1' Max='5' ColumnName='Number'/>")]
    [InlineData("<Group Min='1' Max='5' ColumnName='Number' Sorted='1' SortByStr='Name'/>")]
    public void IncompleteGroupIsAFormatError(string xml)
    {
        Assert.Throws<ConfigFormatException>(() => Load(xml));
    }
}
