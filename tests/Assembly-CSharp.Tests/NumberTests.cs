/*
 * Checks the number extensions: integer display with sign, thousands groups and percent; float
 * display rounded to a whole number; parsing of grouped text; and localized clock strings.
 */
using System;
using System.Globalization;
using AssemblyCSharp;
using Xunit;

public class NumberTests
{
    [Fact]
    public void IntegersShowGroupsSignsAndPercent()
    {
        // Invariant culture fixes the group separator as a comma.
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        Assert.Equal("0", 0.ToIntDisplayString(NumberExtensions.DisplayOption.ShowSign));
        Assert.Equal("+1,234%", 1234.ToIntDisplayString(NumberExtensions.DisplayOption.ShowSign | NumberExtensions.DisplayOption.Percentage));
        Assert.Equal("-5", (-5).ToIntDisplayString(NumberExtensions.DisplayOption.ShowSign));
        // 2.5 shows 2 and 3.5 shows 4, so halves round to even.
        Assert.Equal("2", 2.5f.ToFloatDisplayString());
        Assert.Equal("4", 3.5f.ToFloatDisplayString());
        Assert.Equal(1234, "1,234".ParseInt());
    }

    [Fact]
    public void ClocksUseTheLocalizedFormats()
    {
        Boot.Scene();
        Assert.Equal("5:07", new TimeSpan(0, 5, 7).ToClockDisplayString());
        Assert.Equal("2:05:07", new TimeSpan(1, 2, 5, 7).ToClockDisplayString());
    }
}
