using System;
using System.Text;
using GalbeTo;
using Xunit;

namespace GalbeTo.Tests
{
    /// <summary>
    /// A clip of the tally history written to the EDL and to its composer table. WriteEdl
    /// itself reads the channel views (WPF), so it is followed through the code.
    /// </summary>
    public class EdlTests
    {
        [Fact]
        public void TallyClipIsWrittenToEdlAndTable()
        {
            EdlWriter.Clip.RootLength = "D:\\Rec\\".Length;
            // Tally on from 5 s to 20 s; the clip before it ends at 10 s
            var clip = new EdlWriter.Clip("D:\\Rec\\Ch1\\F1\\a.cap", TimeSpan.FromSeconds(5), TimeSpan.FromSeconds(20.5));
            clip.SetStart(TimeSpan.FromSeconds(10));
            Assert.Equal("Ch1\\F1\\a.cap", clip.File);

            var edl = new StringBuilder();
            clip.AddEdl(edl, 2, 25);
            string[] lines = edl.ToString().Split(new[] { Environment.NewLine }, StringSplitOptions.None);
            Assert.Equal("002 001 AA/V C         00:00:10:00  00:00:20:12  00:00:10:00  00:00:10:12", lines[1]);
            Assert.Equal("* FROM CLIP NAME:Ch1\\F1\\a.cap", lines[2]);

            var table = new StringBuilder();
            clip.AddTxt(table, 1);
            string[] rows = table.ToString().Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
            Assert.Equal(2, rows.Length);
            Assert.StartsWith("3; 1; 10000.0000; 10500.0000; 1.000000; FALSE; FALSE; 0; TRUE; FALSE; VIDEO; \"Ch1\\F1\\a.cap\"; 0; 10000.0000;", rows[0]);
            Assert.StartsWith("4; 0; 10000.0000; 10500.0000; 1.000000; FALSE; FALSE; 2; TRUE; FALSE; AUDIO;", rows[1]);
        }
    }
}
