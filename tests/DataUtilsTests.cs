/*
 * Pins down DataUtils helpers with worked values: int arrays to comma text with a trailing comma
 * and back, line intersection with a parallel case, point-to-segment distance, and colour to and
 * from hex.
 */
using UnityEngine;
using Xunit;

public class DataUtilsTests
{
    [Fact]
    public void IntArraysRoundTripThroughTheirTrailingCommaText()
    {
        string text = DataUtils.MakeStringFromIntArray(new[] { 3, -4, 12 });
        Assert.Equal("3,-4,12,", text);
        Assert.Equal(new[] { 3, -4, 12 }, DataUtils.MakeIntArrayFromString(text));
        // An empty array gives null, not an empty string.
        Assert.Null(DataUtils.MakeStringFromIntArray(new int[0]));
    }

    [Fact]
    public void LinesCrossWhereBothEquationsHoldAndParallelLinesGiveMinusOne()
    {
        // The lines through (0,0)-(1,1) and (0,2)-(2,0), y = x and y = 2 - x, cross at (1,1); the
        // third pair, y = x and y = x + 1, is parallel.
        Assert.Equal(1f, DataUtils.IntersectX(0, 0, 1, 1, 0, 2, 2, 0), 4);
        Assert.Equal(1f, DataUtils.IntersectY(0, 0, 1, 1, 0, 2, 2, 0), 4);
        Assert.Equal(-1f, DataUtils.IntersectX(0, 0, 1, 1, 0, 1, 1, 2));
    }

    [Fact]
    public void DistanceToASegmentIsClampedToItsEnds()
    {
        Vector3 a = Vector3.zero, b = new Vector3(10, 0, 0);
        Assert.Equal(3f, DataUtils.DistPointToSegment(new Vector3(4, 3, 0), a, b), 4);
        // (-3,4) lies before the segment's start, so the distance is to (0,0): sqrt(9 + 16) = 5;
        // (14,0) lies 4 past the end at (10,0).
        Assert.Equal(5f, DataUtils.DistPointToSegment(new Vector3(-3, 4, 0), a, b), 4);
        Assert.Equal(4f, DataUtils.DistPointToSegment(new Vector3(14, 0, 0), a, b), 4);
    }

    [Fact]
    public void ColoursGoToLowercaseHexAndUppercaseHexIsReadBack()
    {
        // 0.502 × 255 = 128.01, which becomes 80 in hex, and the result is written in lowercase.
        Assert.Equal("ff8000", DataUtils.ConvertColorToHex(new Color(1f, 0.502f, 0f)));
        Color c = DataUtils.HexToRGB("FF8000");
        Assert.Equal(1f, c.r, 3);
        Assert.Equal(128f / 255f, c.g, 3);
        Assert.Equal(0f, c.b, 3);
        Assert.True(DataUtils.ValidateHex("09AF"));
        Assert.False(DataUtils.ValidateHex("ff8000"));
    }
}
