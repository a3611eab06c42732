using Xunit;

namespace DorriVo.Common.Tests
{
    public class CommonUtilityTests
    {
        [Fact]
        public void MonthlyDayBoxRefusesAllButDigits()
        {
            // CreateMeetingView sets e.Handled to this, so true refuses the text.
            Assert.False(CommonUtility.IsOnlyNumeric("15"));
            Assert.True(CommonUtility.IsOnlyNumeric("a"));
        }
    }
}
