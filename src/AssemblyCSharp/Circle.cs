/*
 * Produces the integer points of a filled circle with the midpoint circle stepping and shows them
 * as labelled sprites. Circle.FillEnumerate returns a struct enumerator that foreach consumes
 * through its GetEnumerator pattern, yielding each point of each horizontal run in turn with no
 * list built. Its state machine follows the same steps as CircleTest.drawFilledCircle: each step
 * emits the wide rows at center y plus and minus y, and, when x is about to shrink, the narrower
 * cap rows at plus and minus x. CircleTest rebuilds its child sprites whenever its inspector
 * values change, drawing an outline, the loop-based fill or the enumerator fill so the results can
 * be compared by eye.
 */
using UnityEngine;
using AssemblyCSharp;

namespace AssemblyCSharp
{
    // Bresenham's Circle Drawing Algorithm
    // http://en.wikipedia.org/wiki/Midpoint_circle_algorithm
	public static class Circle
    {
        //Use: foreach(IVector2 position in Circle.FillEnumerate(center, radius))
        public static FilledEnumerator FillEnumerate(int centerX, int centerY, int radius)
        {
            // Returned by value; foreach binds to the struct's own GetEnumerator, Current and
            // MoveNext, so no interface boxing takes place.
            return new FilledEnumerator(centerX, centerY, radius);
        }

        public static FilledEnumerator FillEnumerate(IVector2 center, int radius)
        {
            return new FilledEnumerator(center.X, center.Y, radius);
        }

        /// <summary>
        /// Holds the midpoint variables (m_x, m_y, m_radiusError) and the run being walked:
        /// m_currentX climbs to m_lineEndX on row m_currentY, and m_state tells which run it is.
        /// </summary>
        public struct FilledEnumerator
        {
            /// <summary>
            /// HLinePos and HLineNeg are the wide rows at center y plus and minus y spanning minus
            /// x to plus x; VLinePos and VLineNeg are the cap rows at center y plus and minus x
            /// spanning minus (y-1) to y-1.
            /// </summary>
            enum State {Invalid, Complete, HLinePos, HLineNeg, VLinePos, VLineNeg }
            int m_currentX;
            int m_currentY; 

            int m_x;
            int m_y;
            /// <summary>
            /// Midpoint decision term, starting at 1 - radius; its sign picks whether x stays or
            /// shrinks on the next y step.
            /// </summary>
            int m_radiusError;

            int m_centerX;
            int m_centerY;

            State m_state;
            int m_lineEndX;

            public FilledEnumerator(int centerX, int centerY, int radius)
            {
                m_centerX = centerX;
                m_centerY = centerY;

                m_x = radius;
                m_y = 0;
                m_radiusError = 1 - m_x;

                m_currentX = 0;
                m_currentY = 0;
                m_lineEndX = 0;
                m_state = State.Invalid;

                // A negative radius gives x < y at once, so nothing is yielded; radius 0 yields
                // just the center point.
                if(m_x < m_y)
                {
                    setState(State.Complete);
                }
                else
                {
                    setState(State.HLinePos);
                    // Steps one point back so the increment in the first MoveNext lands on the
                    // first point of the first run.
                    --m_currentX; //To delay in MoveNext.
                }
            }

            public IVector2 Current
            {
                get { return new IVector2(m_currentX, m_currentY); }
            }

            /// <summary>
            /// Returns a copy of the struct, so foreach walks that copy and this value stays at its
            /// start.
            /// </summary>
            public FilledEnumerator GetEnumerator()
            {
                return this;
            }

            public bool MoveNext()
            {
                if(m_state == State.Complete)
                {
                    return false;
                }

                // Stays inside the current run while points remain; only at a run's end does the
                // switch pick the next run.
                if(++m_currentX <= m_lineEndX)
                {
                    return true;
                }

                switch (m_state)
                {
                    case State.HLinePos:
                        // At y = 0 the plus and minus rows are the same row, so the negative row
                        // is skipped to avoid yielding the center row twice.
                        if (m_y != 0)
                        {
                            setState(State.HLineNeg);
                            return true;
                        }
                        return incrementY() != State.Complete;
                    
                    case State.HLineNeg:
                        return incrementY() != State.Complete;

                    // After the upper cap row comes the lower one; x only shrinks once both are
                    // done.
                    case State.VLinePos:
                        setState(State.VLineNeg);
                        return true;

                    case State.VLineNeg:
                        return decrementX() != State.Complete;

                    default:
                        // Reached by a default-constructed enumerator, whose state is Invalid.
                        Debug.LogError("Internal Error - Filled circle enumerator, unexpected state " + m_state);
                        return false;
                }
            }

            /// <summary>
            /// Starts the next pair of wide rows, or ends once x &lt; y, the same stop as the while
            /// (x &gt;= y) loop in drawFilledCircle.
            /// </summary>
            State endIteration()
            {
                return setState(m_x < m_y ? State.Complete : State.HLinePos);
            }

            /// <summary>
            /// Radius 2 traced: row 0 spans -2..2; y becomes 1 and the error -1 becomes 2, giving
            /// rows 1 and -1 across -2..2; y becomes 2 with the error at least 0 and x &gt;= y, so
            /// cap rows 2 and -2 span -1..1; then x drops to 1 &lt; y and it ends, 21 points in
            /// all.
            /// </summary>
            State incrementY()
            {
                ++m_y;

                if (m_radiusError < 0)
                {
                    m_radiusError += 2 * m_y + 1;
                    return endIteration();
                }
                else if (m_x >= m_y)
                {
                    // When x is about to shrink the cap rows at plus and minus x come first;
                    // decrementX runs only after VLineNeg.
                    return setState(State.VLinePos);
                }

                // If x has already fallen below y no cap rows are emitted and x shrinks at once,
                // which also ends the iteration.
                return decrementX();
            }

            State decrementX()
            {
                --m_x;
                // Midpoint update for a step that moves both x and y, matching drawCircle.
                m_radiusError += 2 * (m_y - m_x + 1);
                return endIteration();
            }

            State setState(State state)
            {
                m_state = state;
                switch (state)
                {
                    case State.Complete:
                        break;

                    case State.HLinePos:
                        m_currentX = -m_x + m_centerX;
                        m_lineEndX = m_x + m_centerX;
                        m_currentY = m_y + m_centerY;
                        break;

                    case State.HLineNeg:
                        m_currentX = -m_x + m_centerX;
                        m_lineEndX = m_x + m_centerX;
                        m_currentY = -m_y + m_centerY;
                        break;

                    case State.VLinePos:
                        // The cap rows reach only to y-1 either side of center, the inner part of
                        // rows plus and minus x.
                        m_currentX = -m_y + 1 + m_centerX;
                        m_lineEndX = m_y - 1 + m_centerX;
                        m_currentY = m_x + m_centerY;
                        break;

                    case State.VLineNeg:
                        m_currentX = -m_y + 1 + m_centerX;
                        m_lineEndX = m_y - 1 + m_centerX;
                        m_currentY = -m_x + m_centerY;
                        break;
                }

                return m_state;
            }
        }
	}
}

/// <summary>
/// Test component that fills its children with one Prefab instance per circle point, labelled with
/// draw order or X.
/// </summary>
public class CircleTest : MonoBehaviour
{
    public SpriteTextEx Prefab;

    private int m_radius;
    public enum FilledType { Hollow, Function, Enumerator }
    public FilledType FillType;

    public int Radius;
    public bool Numbers = true;
    private bool m_numbers;

    private FilledType m_fillType;

    void Start()
    {

    }

    void Update()
    {
        // The private m_ fields hold the values last drawn, so the sprites are rebuilt only when
        // an inspector value changes.
        if (m_radius != Radius || m_fillType != FillType || m_numbers != Numbers)
        {
            // Radius is limited to 0..19 to bound the instance count; out of range, the old
            // drawing and the cached values stay, so this check runs again every frame.
            if (Radius >= 0 && Radius < 20)
            {
                if (Prefab != null)
                {
                    m_radius = Radius;
                    m_fillType = FillType;
                    m_numbers = Numbers; 
                    destroyChildren();

                    // The object's position is truncated to whole units to serve as the grid
                    // center.
                    int x0 = (int)transform.position.x;
                    int y0 = (int)transform.position.y;

                    if (m_fillType == FilledType.Function)
                    {
                        drawFilledCircle(x0, y0, Radius);
                    }
                    else if (m_fillType == FilledType.Enumerator)
                    {
                        int count = 0;
                        foreach(var position in Circle.FillEnumerate(x0, y0, Radius))
                        {
                            // Enumerator points are all drawn uncolored, while the loop-based fill
                            // colors its cap rows, so the two modes can be told apart.
                            drawPixel(position.X, position.Y, count++, false);
                        }
                    }
                    else
                    {

                        drawCircle(x0, y0, Radius);
                    }
                }
            }
        }
    }

    private void destroyChildren()
    {
        // Destroy only takes effect at the end of the frame, so each child is detached first;
        // otherwise childCount would never drop and this loop would not end.
        while (transform.childCount > 0)
        {
            Transform child = transform.GetChild(0);
            child.parent = null;
            Destroy(child.gameObject);
        }
    }

    /// <summary>
    /// Outline by eight-way symmetry; points on the axes and diagonals are plotted more than once,
    /// each with its own number.
    /// </summary>
    private void drawCircle(int x0, int y0, int radius)
    {
        int x = radius;
        int y = 0;
        int radiusError = 1 - x;

        int count = 0;
        while (x >= y)
        {
            drawPixel(x + x0, y + y0, count++);
            drawPixel(y + x0, x + y0, count++);
            drawPixel(-x + x0, y + y0, count++);
            drawPixel(-y + x0, x + y0, count++);
            drawPixel(-x + x0, -y + y0, count++);
            drawPixel(-y + x0, -x + y0, count++);
            drawPixel(x + x0, -y + y0, count++);
            drawPixel(y + x0, -x + y0, count++);

            ++y;

            // Midpoint decision: a negative error keeps x, otherwise x shrinks and the error takes
            // the larger step.
            if (radiusError < 0)
            {
                radiusError += 2 * y + 1;
            }
            else
            {
                --x;
                radiusError += 2 * (y - x + 1);
            }
        }
    }

    private void drawPixel(int x, int y, int count, bool colored = false)
    {
        Vector3 position = new Vector3(x, y, 0);
        SpriteTextEx instance = Instantiate(Prefab, position, Quaternion.identity);
        instance.transform.parent = transform;
        // The label is the running draw count when Numbers is set, so the order points were
        // produced is visible.
        instance.Text = Numbers ? count.ToString() : "X";
        float a = 0.5f;
        instance.SetColor(colored ? new Color(0, 1f, 0, a) : new Color(1f, 1f, 1f, a));
    }

    /// <summary>
    /// Loop-based fill with the same steps the enumerator follows; cap rows are drawn colored.
    /// </summary>
    void drawFilledCircle(int centerX, int centerY, int radius)
    {
        int x = radius;
        int y = 0;
        int radiusError = 1 - x;

        int count = 0;
        while (x >= y)
        {
            int startX = -x + centerX;
            int endX = x + centerX;
            hLine(startX, endX, y + centerY, ref count);

            if (y != 0)
            {
                hLine(startX, endX, -y + centerY, ref count);
            }

            ++y;

            if (radiusError < 0)
            {
                radiusError += 2 * y + 1;
            }
            else
            {
                // Cap rows at plus and minus x are drawn just before x shrinks, and only while x
                // >= y, so each such row is filled once.
                if (x >= y)
                {
                    startX = -y + 1 + centerX;
                    endX = y - 1 + centerX;
                    hLine(startX, endX, x + centerY, ref count, true);
                    hLine(startX, endX, -x + centerY, ref count, true);
                }

                --x;
                radiusError += 2 * (y - x + 1);
            }
        }
    }

    void hLine(int startX, int endX, int y, ref int count, bool colored = false)
    {
        for (int i = startX; i <= endX; ++i)
        {
            drawPixel(i, y, count++, colored);
        }
    }
}
