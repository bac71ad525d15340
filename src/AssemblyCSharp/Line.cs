/*
 * Walks the grid points of a line between two integer points with Bresenham stepping, starting
 * with the start point. Two forms share the same arithmetic: a callback walk whose callback can
 * return Stop to end early, and a struct enumerator for foreach that can also keep stepping past
 * the end point. Both double the deltas, step along the longer axis every time and move on the
 * shorter axis when the error term allows, so given the same endpoints they visit the same points.
 */
using System;
using UnityEngine;


//Based on http://gamedev.stackexchange.com/questions/47237/cylinder-visibility-calculation 
//Uses the "Bresenham's Line Algorithm on one octant"
//By enumerating pixels on one octant we can calculate the others by just flipping coordinate(s).
//Ported line drawing algorithm, makes use of delegates to halt iterations - instead of passing lists. This reduce memory GC pressure.

namespace AssemblyCSharp
{
    // Bresenham's Line Drawing Algorithm
    // http://en.wikipedia.org/wiki/Bresenham's_line_algorithm
    public static class Line
    {
        /// <summary>
        /// Returning Stop ends the walk at once, for instance at the first cell that blocks sight.
        /// </summary>
        public enum DelegateResult { Continue, Stop}
        public delegate DelegateResult LineDelegate(int x, int y, object userData);

        public static Enumerator EnumeratePoints(int x0, int y0, int x1, int y1, bool infinite = false)
        {
            return new Enumerator(x0, y0, x1, y1, infinite);
        }

        public static Enumerator EnumeratePoints(IVector2 start, IVector2 end, bool infinite = false)
        {
            return new Enumerator(start.X, start.Y, end.X, end.Y, infinite);
        }

        public static void EnumeratePoints(IVector2 start, IVector2 end, LineDelegate callback, object callbackData)
        {
            EnumeratePoints(start.X, start.Y, end.X, end.Y, callback, callbackData);
        }

        //Callback gets called before testing for occlusion - so the starting pixel is enumerated to allow direct-target occlusion checking
        public static void EnumeratePoints(int x0, int y0, int x1, int y1, LineDelegate callback, object callbackData)
        {
            int deltaX = x1 - x0;
            // ix is the sign of deltaX: 1, 0 or -1.
            int ix = (deltaX > 0 ? 1 : 0) - (deltaX < 0 ? 1 : 0);
            // Deltas are doubled so that halving one for the starting error stays a whole number.
            deltaX = Math.Abs(deltaX) << 1;

            int deltaY = y1 - y0;
            int iy = (deltaY > 0 ? 1 : 0) - (deltaY < 0 ? 1 : 0);
            deltaY = Math.Abs(deltaY) << 1;

            //Initial position - callback before any iteration
            if(callback(x0, y0, callbackData) == DelegateResult.Stop)
            {
                return;
            }

            // X-major when the line is at least as wide as it is tall: x changes every step and y
            // only when the error allows.
            if (deltaX >= deltaY)
            {
                // From (0,0) to (4,2): deltaX 8, deltaY 4, starting error 0; the walk yields
                // (0,0), (1,1), (2,1), (3,2), (4,2).
                int error = deltaY - (deltaX >> 1);

                // Equal start and end skip the loop, so only the start callback runs.
                while(x0 != x1)
                {
                    if (error >= 0)
                    {
                        // At an error of exactly zero the minor axis moves only when travelling
                        // toward positive x, so the choice at an exact midpoint depends on the
                        // direction of travel.
                        if (error != 0 || ix > 0)
                        {
                            error -= deltaX;
                            y0 += iy;
                        }
                    }

                    error += deltaY;
                    x0 += ix;

                    if(callback(x0, y0, callbackData) == DelegateResult.Stop)
                    {
                        return;
                    }
                }
            }
            else
            {
                // Y-major mirror of the branch above, with the roles of the axes swapped.
                int error = deltaX - (deltaY >> 1);

                while(y0 != y1)
                {
                    if (error >= 0)
                    {
                        if (error != 0 || iy > 0)
                        {
                            error -= deltaY;
                            x0 += ix;
                        }
                    }

                    error += deltaX;
                    y0 += iy;

                    if(callback(x0, y0, callbackData) == DelegateResult.Stop)
                    {
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Allocation-free enumerator over the same points, fed to foreach through GetEnumerator.
        /// With infinite set the end check is skipped, so it keeps stepping along the same slope
        /// beyond the end point and never returns false.
        /// </summary>
        public struct Enumerator
        {
            int m_error;

            int m_deltaX;
            int m_deltaY;

            int m_ix;
            int m_iy;

            int m_currentX;
            int m_currentY;

            int m_endX;
            int m_endY;

            /// <summary>
            /// Makes the first MoveNext report the start point without stepping.
            /// </summary>
            bool m_first;
            bool m_infinite;

            public Enumerator(int x0, int y0, int x1, int y1, bool infinite)
            {
                m_deltaX = x1 - x0;
                m_ix = (m_deltaX > 0 ? 1 : 0) - (m_deltaX < 0 ? 1 : 0);
                m_deltaX = Math.Abs(m_deltaX) << 1;

                m_deltaY = y1 - y0;
                m_iy = (m_deltaY > 0 ? 1 : 0) - (m_deltaY < 0 ? 1 : 0);
                m_deltaY = Math.Abs(m_deltaY) << 1;

                m_first = true;

                m_currentX = x0;
                m_currentY = y0;

                m_endX = x1;
                m_endY = y1;

                m_infinite = infinite;

                //Initial error depends on octant
                if (m_deltaX >= m_deltaY)
                {
                    m_error = m_deltaY - (m_deltaX >> 1);
                }
                else
                {
                    m_error = m_deltaX - (m_deltaY >> 1);
                }
            }

            public IVector2 Current
            {
                get { return new IVector2(m_currentX, m_currentY); }
            }

            public Enumerator GetEnumerator()
            {
                // Returns a copy, so foreach advances that copy and this value stays at the start
                // point.
                return this;
            }

            public bool MoveNext()
            {
                if (m_first)
                {
                    m_first = false;
                    return true;
                }

                if (m_deltaX >= m_deltaY)
                {
                    // Stops only once the major coordinate reaches the end; with infinite, equal
                    // start and end make it return the same point forever because both steps are
                    // zero.
                    if (m_currentX == m_endX && !m_infinite)
                    {
                        return false;
                    }

                    if(m_error >= 0)
                    {
                        // Same tie rule as the callback walk, so both forms pick the same cells.
                        if (m_error != 0 || m_ix > 0)
                        {
                            m_error -= m_deltaX;
                            m_currentY += m_iy;
                        }
                    }

                    m_error += m_deltaY;
                    m_currentX += m_ix;
                    return true;
                }
                else
                {
                    if (m_currentY == m_endY && !m_infinite)
                    {
                        return false;
                    }

                    if (m_error >= 0)
                    {
                        if (m_error != 0 || m_iy > 0)
                        {
                            m_error -= m_deltaY;
                            m_currentX += m_ix;
                        }
                    }

                    m_error += m_deltaX;
                    m_currentY += m_iy;
                    return true;
                }
            }
        }
    }
}
