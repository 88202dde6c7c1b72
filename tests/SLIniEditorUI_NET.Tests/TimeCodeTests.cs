/*
 * Checks TimeCodeConverter, which turns h:mm:ss.fff text into seconds and back, using a null
 * context and the invariant culture. 1:02:03.5 is 3600 + 120 + 3.5 = 3723.5, and a bare 90 is 90
 * seconds. ToSMPTE rounds 59.9996 to the millisecond, carrying into 0:01:00.000. "1:75" and
 * "1:60:00" each hold a part above 59 and throw.
 */
using System;
using System.Globalization;
using Xunit;

namespace SLIniEditorUI_NET.Tests
{
    public class TimeCodeTests
    {
        readonly TimeCodeConverter _converter = new TimeCodeConverter();

        [Fact]
        public void TimeCode_IsReadAsHoursMinutesSeconds_AndWrittenBackTheSameWay()
        {
            Assert.Equal(3723.5, _converter.ConvertFrom(null, CultureInfo.InvariantCulture, "1:02:03.5"));
            Assert.Equal(90.0, _converter.ConvertFrom(null, CultureInfo.InvariantCulture, "90"));
            Assert.Equal("1:02:03.500", _converter.ConvertTo(null, CultureInfo.InvariantCulture, 3723.5, typeof(string)));
            Assert.Equal("0:01:00.000", MovieInfoUtils.ToSMPTE(59.9996));
        }

        [Fact]
        public void TimeCode_WithMinutesOrSecondsAbove59_IsRefused()
        {
            Assert.ThrowsAny<Exception>(() => _converter.ConvertFrom(null, CultureInfo.InvariantCulture, "1:75"));
            Assert.ThrowsAny<Exception>(() => _converter.ConvertFrom(null, CultureInfo.InvariantCulture, "1:60:00"));
        }
    }
}
