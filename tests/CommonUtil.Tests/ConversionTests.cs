/*
 * Tests CommonUtil conversions: a colour to and from a packed ARGB uint, hex text to and from
 * bytes, and millisecond Unix timestamps to and from DateTime, including under a zone whose offset
 * changes with daylight saving.
 */
using System;
using Avalonia.Media;
using CommonUtil;
using Xunit;

namespace CommonUtil.Tests;

public class ConversionTests
{
    [Fact]
    public void ColorPacksAsArgbAndBack()
    {
        var color = Color.FromArgb(255, 16, 32, 48);

        // Alpha 255, red 16, green 32 and blue 48 pack as the bytes FF, 10, 20, 30 from high to
        // low.
        Assert.Equal(0xFF102030u, ColorUtil.ToUint(color));
        Assert.Equal(color, ColorUtil.ToColor(0xFF102030u));
    }

    [Fact]
    public void HexStringsParseAndFormat()
    {
        // Parsing accepts either case, spaces between pairs and a 0x prefix, and skips empty
        // strings in the array form; an odd number of digits such as "0A1" throws
        // ArgumentException.
        Assert.Equal(new byte[] { 0x0A, 0x1B }, StringUtil.HexStringToByteArray("0A 1b"));
        Assert.Equal(new byte[] { 0x0A, 0xFF }, StringUtil.HexStringToByteArray(new[] { "0x0A", "ff", "" }));
        Assert.Equal("01 AB", StringUtil.ByteArrayToHexString(new byte[] { 1, 171 }, " "));
        Assert.Equal("01AB", StringUtil.ByteArrayToHexString(new byte[] { 1, 171 }));
        Assert.Throws<ArgumentException>(() => StringUtil.HexStringToByteArray("0A1"));
    }

    [Fact]
    public void TimeStampIsMillisecondsAndConvertsBack()
    {
        var instant = new DateTime(2001, 9, 9, 1, 46, 40, DateTimeKind.Utc);

        // This instant is exactly 10^12 milliseconds after the Unix epoch.
        Assert.Equal(1000000000000L, TimeUtil.GetTimeStamp(instant));
        Assert.Equal(instant, TimeUtil.GetDateTime(1000000000000L).ToUniversalTime());

        // A summer date in a zone whose offset then differs from its offset at the epoch.
        string zone = Environment.GetEnvironmentVariable("TZ");
        try
        {
            Environment.SetEnvironmentVariable("TZ", "Europe/Berlin");
            // ClearCachedData lets TimeZoneInfo.Local pick up the changed TZ; the finally block
            // restores TZ and clears again, so later tests see the original zone.
            TimeZoneInfo.ClearCachedData();
            Assert.Equal(instant, TimeUtil.GetDateTime(1000000000000L).ToUniversalTime());
        }
        finally
        {
            Environment.SetEnvironmentVariable("TZ", zone);
            TimeZoneInfo.ClearCachedData();
        }
    }
}
