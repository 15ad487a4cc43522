using Xunit;

namespace Goo.Tests
{
	public class GlobalsTests
	{
		[Fact]
		public void FormatTimeShowsHoursOnlyFromOneHour()
		{
			Assert.Equal("01:15", SFGooGlobals.FormatTime(75));
			Assert.Equal("01:02:05", SFGooGlobals.FormatTime(3725));
		}
	}
}
