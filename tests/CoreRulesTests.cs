// Rules of the game's core library that the jobs rest on.
using System;
using System.Collections.Generic;
using PelbeLor.Library;
using Xunit;
using Tuple = PelbeLor.Library.Tuple<int, string>;
using IdRate = PelbeLor.Library.Tuple<int, int>;

public class CoreRulesTests
{
    [Fact]
    public void BigIntegerShowsAndReadsAlphabetUnits()
    {
        Assert.Equal("999", new BigInteger(999).ToAlphabetString());
        Assert.Equal("12.34b", new BigInteger("12345678").ToAlphabetString());
        Assert.Equal("1aa", (new BigInteger("1" + new string('0', 81))).ToAlphabetString());
        Assert.Equal(255, int.Parse(new BigInteger("ff", 16).ToString()));
        Assert.Equal(1e6, CommonLogic.ConvertAlphabetUnitStringToDoubleValue("b"));
        Assert.Throws<FormatException>(() => new BigInteger("12x"));
    }

    [Fact]
    public void WeightedPickNeverTakesZeroWeight()
    {
        var list = new List<Tuple> { new Tuple(0, "never"), new Tuple(3, "always") };
        for (int i = 0; i < 50; i++) Assert.Equal("always", list.GenerateProbResult());
        var ids = new List<IdRate> { new IdRate(1, 5), new IdRate(2, 0), new IdRate(3, 5) };
        List<int> picked = RandomUtility.GenerateProbResult(ids, 3);
        picked.Sort();
        Assert.Equal(new[] { 1, 3 }, picked);
    }

    [Fact]
    public void ResetTimesFallOnTheLastResetBeforeNow()
    {
        var now = new DateTime(2026, 12, 10, 5, 0, 0);
        Assert.Equal(new DateTime(2026, 12, 10, 0, 0, 0), TimeUtility.CalculateLastHourResetTime(now, 0, 0));
        Assert.Equal(new DateTime(2026, 12, 9, 15, 0, 0), TimeUtility.CalculateLastHourResetTime(now, 0, 9));
        Assert.Equal(new DateTime(2026, 12, 7, 0, 0, 0), TimeUtility.CalculateLastWeeklyResetTime(now, (int)DayOfWeek.Monday, 0, 0));
        Assert.Equal(new DateTime(2026, 12, 1, 0, 0, 0), TimeUtility.CalculateLastMonthDayResetTime(now, 1));
        Assert.Equal(new DateTime(2026, 3, 31, 0, 0, 0), TimeUtility.CalculateLastMonthDayResetTime(new DateTime(2026, 4, 15), -1));
    }
}
