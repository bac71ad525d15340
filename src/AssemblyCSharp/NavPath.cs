/*
 * Holds a short route of map coordinates in a fixed eight-slot array, with a cursor that walks it
 * from the first entry to the end. A path is filled by ResetPath and then AddCoord in order, and
 * is read through StepForward, GetStep or GetCurrentGoal. Once the cursor equals the length, the
 * path counts as complete.
 */
using UnityEngine;

namespace AssemblyCSharp {   
    public class NavPath
    {
        public enum Status
        {
            Incomplete,
            Complete
        }

        public const int LengthUninitialized = -2;
        public const int LengthNone = -1;

        private MapCoord[]      m_path;
        private int             m_currentPathIndex;
        private int             m_pathLength;
        
        //
        // Constructors
        //
        public NavPath()
        {
            // Capacity is fixed at eight, and AddCoord refuses further coords rather than growing
            // the array.
            m_path = new MapCoord[8];
        }

        //
        // Properties
        //
        public int Length
        {
            get { return m_pathLength;  }
        }

        //
        // Public methods
        //
        public void ResetPath()
        {
            // Only the counters are cleared. Old coords stay in the array, but every read is
            // bounded by m_pathLength.
            m_currentPathIndex = 0;
            m_pathLength = 0;
        }

        public bool AddCoord(MapCoord coord)
        {
            if (m_path == null)
            {
                UnityEngine.Debug.LogError("Invalid path when adding coord");
                return false;
            }

            if (m_pathLength >= m_path.Length)
            {
                return false;
            }

            m_path[m_pathLength++] = coord;
            return true;
        }

        public MapCoord StepForward()
        {
            // The cursor moves first and the coord at the new index is returned, so index 0 is
            // never returned here. On a three-coord path, successive calls return index 1, then
            // index 2, then Invalid, leaving the cursor at 3 and the path complete.
            if (m_currentPathIndex < m_pathLength)
            {
                m_currentPathIndex++;

                if (m_currentPathIndex < m_pathLength)
                {
                    return m_path[m_currentPathIndex];
                }
            }
            
            return MapCoord.Invalid;
        }

        public MapCoord GetStep(int index)
        {
            if (index < 0 || index >= m_pathLength)
            {
                UnityEngine.Debug.LogError("Requsting invalid step for path");
                return MapCoord.Invalid;
            }

            return m_path[index];
        }

        public bool IsComplete()
        {
            return (m_currentPathIndex == m_pathLength);
        }

        public Status GetCurrentGoal(out MapCoord coord)
        {                
            // Reads the coord at the cursor without advancing it. An empty path reports Complete
            // at once.
            if (m_currentPathIndex != m_pathLength)
            {
                coord = m_path[m_currentPathIndex];
                return Status.Incomplete;
            }

            coord = MapCoord.Invalid;
            return Status.Complete;
        }
    }
}
