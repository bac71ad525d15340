/*
 * Tests the grid geometry helpers: walking a line between integer cells, filling a circle, point
 * tests for triangles and polygons, and XY containment and clamping of Unity Bounds. The pull
 * helper drains Line's enumerator into a list, so the enumerator and callback forms of
 * EnumeratePoints can be compared cell by cell. Each test builds its own inputs and no state is
 * shared between them.
 */
using System.Collections.Generic;
using AssemblyCSharp;
using UnityEngine;
using Xunit;

public class GeometryTests
{
    /// <summary>
    /// Returns the cells Line.EnumeratePoints yields from (x0,y0) to (x1,y1) in visit order, so a
    /// whole walk can be compared with Assert.Equal.
    /// </summary>
    static List<IVector2> pull(int x0, int y0, int x1, int y1)
    {
        var cells = new List<IVector2>();
        foreach (IVector2 cell in Line.EnumeratePoints(x0, y0, x1, y1))
        {
            cells.Add(cell);
        }
        return cells;
    }

    [Fact]
    public void LineVisitsEveryCellFromStartToEndInclusive()
    {
        // From (0,0) to (2,1) the walk takes a diagonal step and then a step along x. Both
        // endpoints are included, so a run of two gives three cells.
        Assert.Equal(new[] { new IVector2(0, 0), new IVector2(1, 1), new IVector2(2, 1) }, pull(0, 0, 2, 1));
        // The reverse walk visits the same cells, so sight lines agree both ways.
        Assert.Equal(new[] { new IVector2(2, 1), new IVector2(1, 1), new IVector2(0, 0) }, pull(2, 1, 0, 0));
        // A zero-length line still yields its one start cell.
        Assert.Equal(new[] { new IVector2(3, 3) }, pull(3, 3, 3, 3));
    }

    [Fact]
    public void LineCallbackFormMatchesEnumeratorAndStopsOnRequest()
    {
        var pushed = new List<IVector2>();
        // Returning Continue every time on a steep line with negative coordinates must produce
        // exactly the cells the enumerator produces.
        Line.EnumeratePoints(new IVector2(1, -2), new IVector2(-3, 5), (x, y, data) => { pushed.Add(new IVector2(x, y)); return Line.DelegateResult.Continue; }, null);
        Assert.Equal(pull(1, -2, -3, 5), pushed);

        int calls = 0;
        // Returning Stop on the third call ends the walk there, although the line from x 0 to 10
        // has eleven cells.
        Line.EnumeratePoints(0, 0, 10, 0, (x, y, data) => ++calls == 3 ? Line.DelegateResult.Stop : Line.DelegateResult.Continue, null);
        Assert.Equal(3, calls);
    }

    [Fact]
    public void InfiniteLineKeepsStepping()
    {
        var cells = new List<IVector2>();
        // With true, the walk goes on past the end cell (1,0) and never finishes, so the loop has
        // to break itself. The fourth cell is (3,0): one cell per step along x.
        foreach (IVector2 cell in Line.EnumeratePoints(new IVector2(0, 0), new IVector2(1, 0), true))
        {
            cells.Add(cell);
            if (cells.Count == 4)
            {
                break;
            }
        }
        Assert.Equal(new IVector2(3, 0), cells[3]);
    }

    [Fact]
    public void FilledCirclesCoverEachCellOnce()
    {
        var plus = new List<IVector2>();
        // A radius-1 fill around (4,4) is the centre plus its four neighbours, not the full 3x3
        // block.
        foreach (IVector2 cell in Circle.FillEnumerate(new IVector2(4, 4), 1))
        {
            plus.Add(cell);
        }
        Assert.Equal(5, plus.Count);
        Assert.Contains(new IVector2(4, 3), plus);
        Assert.Contains(new IVector2(5, 4), plus);
        var center = new List<IVector2>();
        // Radius 0 yields only the centre cell.
        foreach (IVector2 cell in Circle.FillEnumerate(7, -2, 0))
        {
            center.Add(cell);
        }
        Assert.Equal(new[] { new IVector2(7, -2) }, center);

        var disc = new HashSet<IVector2>();
        int count = 0;
        foreach (IVector2 cell in Circle.FillEnumerate(0, 0, 3))
        {
            disc.Add(cell);
            count++;
            // Each cell satisfies x²+y² ≤ r²+r, which is 12 here. So (2,2) at 8 and (0,-3) at 9
            // both pass.
            Assert.True(cell.X * cell.X + cell.Y * cell.Y <= 3 * 3 + 3);
        }
        // The count equals the set size, so no cell is yielded twice.
        Assert.Equal(count, disc.Count);
        Assert.Contains(new IVector2(0, -3), disc);
        Assert.Contains(new IVector2(-3, 0), disc);
        Assert.Contains(new IVector2(2, 2), disc);
        // With a negative radius the first MoveNext already returns false.
        Assert.False(Circle.FillEnumerate(0, 0, -1).MoveNext());
    }

    [Fact]
    public void TriangleContainsInsidePointsOnlyAndRejectsDegenerateOnes()
    {
        // Right triangle with legs of 4. (1,1) has x+y=2 and lies inside; (3,3) lies past the
        // hypotenuse x+y=4.
        var triangle = new Triangle2D(new Vector2(0, 0), new Vector2(4, 0), new Vector2(0, 4), true);
        Assert.True(triangle.Contains(new Vector2(1, 1)));
        Assert.False(triangle.Contains(new Vector2(3, 3)));
        // Either winding works.
        Assert.True(new Triangle2D(new Vector2(0, 0), new Vector2(0, 4), new Vector2(4, 0)).Contains(new Vector2(1, 1)));
        // Two equal corners give a zero-area triangle, which contains nothing, not even a point on
        // its remaining edge.
        Assert.False(new Triangle2D(new Vector2(0, 0), new Vector2(0, 0), new Vector2(0, 4), true).Contains(new Vector2(0, 1)));
    }

    [Fact]
    public void PolygonInsideTestCountsCrossings()
    {
        // An L shape: the notch at the top right is outside.
        float[] shape = { 0, 0, 4, 0, 4, 2, 2, 2, 2, 4, 0, 4 };
        // Vertices are packed as x,y pairs in one flat array, and the count passed is the number
        // of floats: 12 for six vertices. (1,3) is in the L's upper left arm.
        Assert.True(Polygon.PointInside(new Vector2(1, 3), shape, shape.Length));
        // (3,3) lies in the notch, right of x=2 and above y=2.
        Assert.False(Polygon.PointInside(new Vector2(3, 3), shape, shape.Length));
        // Fewer than three vertices is never inside.
        Assert.False(Polygon.PointInside(new Vector2(1, 1), shape, 4));
    }

    [Fact]
    public void BoundsContainmentAndClamping()
    {
        // Unity Bounds take a centre and a full size, so outer spans 0 to 10 on both x and y.
        var outer = new Bounds(new Vector3(5, 5, 0), new Vector3(10, 10, 0));
        // The inner box spans 4 to 6, fully inside outer.
        Assert.Equal(BoundsExtensions.Containment.Contains, outer.ContainsXY(new Bounds(new Vector3(5, 5, 0), new Vector3(2, 2, 0))));
        // This box spans 9 to 11 on x, crossing outer's edge at x=10.
        Assert.Equal(BoundsExtensions.Containment.Intersects, outer.ContainsXY(new Bounds(new Vector3(10, 5, 0), new Vector3(2, 2, 0))));
        // This box spans 19 to 21 on x and does not touch outer.
        Assert.Equal(BoundsExtensions.Containment.Disjoint, outer.ContainsXY(new Bounds(new Vector3(20, 5, 0), new Vector3(2, 2, 0))));

        // The box spans x -3 to 2 and y 4.5 to 5.5. It sticks out past x=0, so it is moved right
        // by 3 and keeps its size, giving x 0 to 5. Its y is already inside and stays put.
        Bounds moved = outer.BringInsideXY(new Bounds(new Vector3(-0.5f, 5, 0), new Vector3(5, 1, 0)));
        Assert.Equal(new Vector3(0, 4.5f, 0), moved.min);
        Assert.Equal(new Vector3(5, 5.5f, 0), moved.max);
    }
}
