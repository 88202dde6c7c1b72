using System;
using System.Runtime.Serialization;
using Xunit;
using ZenleLor.Plugins;

namespace ZenleLorPlugin.Tests
{
    /// <summary>Z7: the period caption of the RAO report.</summary>
    public class ReportTests
    {
        [Fact]
        public void PeriodCaptionNamesYearHalfQuarterMonthOrRange()
        {
            // The form's constructor reads the channels from SQL Server, which is not here;
            // the caption uses no state of the form.
            var frm = (RepRAOFrm)FormatterServices.GetUninitializedObject(typeof(RepRAOFrm));

            Assert.Equal("за 2024 год", frm.GetPeriodName(new DateTime(2024, 1, 1), new DateTime(2024, 12, 31)));
            Assert.Equal("за II полугодие 2024 года", frm.GetPeriodName(new DateTime(2024, 7, 1), new DateTime(2024, 12, 31)));
            Assert.Equal("за III квартал 2024 года", frm.GetPeriodName(new DateTime(2024, 7, 1), new DateTime(2024, 9, 30)));
            Assert.Equal("c 01.02.2024 по 15.02.2024", frm.GetPeriodName(new DateTime(2024, 2, 1), new DateTime(2024, 2, 15)));
            Assert.Equal("", frm.GetPeriodName(new DateTime(2023, 12, 1), new DateTime(2024, 1, 31)));
        }
    }
}
