/*
 * Adds List helpers for the ends of a list, constant-time removal, comparing and merging lists,
 * and random picks. On empty input they return default(T), false or null rather than throwing.
 */
using System.Collections.Generic;
namespace AssemblyCSharp
{
    public static class ListExtensions
    {
        /// <summary>
        /// Returns default(T), which is null for reference types, when the list is empty.
        /// </summary>
        public static T First<T>(this List<T> list)
        {
            if (list.Count > 0)
                return list[0];
            else
                return default(T);
        }
        public static T Last<T>(this List<T> list)
        {
            if (list.Count > 0)
                return list[list.Count-1];
            else
                return default(T);
        }
        /// <summary>
        /// Removes the final element, which avoids shifting the remaining elements.
        /// </summary>
        public static T RemoveLast<T>(this List<T> list)
        {
            if (list.Count > 0)
            {
                int index = list.Count - 1;
                T val = list[index];
                list.RemoveAt(index);
                return val;
            }
            else
                return default(T);
        }

        /// <summary>
        /// Removes in constant time by moving the last element into the gap, so order is not kept:
        /// removing index 1 from [a, b, c, d] returns b and leaves [a, d, c].
        /// </summary>
        public static T RemoveAtSwapLast<T>(this List<T> list, int indexToRemove)
        {
            T val = default(T);
            if (list.Count > 0)
            {
                val = list[indexToRemove];
                if (list.Count == 1)
                    list.Clear();
                else
                {
                    int index = list.Count - 1;
                    list[indexToRemove] = list[index];
                    list.RemoveAt(index);
                }
            }

            return val;
        }

        /// <summary>
        /// Each Contains call scans source, so the cost grows with the product of both lengths; a
        /// null list on either side yields false.
        /// </summary>
        public static bool ContainsAnyOf<T>(this List<T> source, List<T> compare)
        {
            if ((source != null) && (compare != null))
            {
                for (int ii = 0; ii < compare.Count; ii++)
                {
                    if (source.Contains(compare[ii]))
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Checks dest before each add, including values added earlier in this same loop, so
        /// duplicates within source are collapsed too.
        /// </summary>
        public static void CopyUniqueTo<T>(this List<T> source, List<T> dest)
        {
            if (dest != null)
            {
                for (int ii = 0; ii < source.Count; ii++)
                {
                    T sourceVal = source[ii];
                    if (dest.Contains(sourceVal) == false)
                        dest.Add(sourceVal);
                }
            }
        }

        public static void CopyTo<T>(this List<T> source, List<T> dest)
        {
            if (dest != null)
            {
                for (int ii = 0; ii < source.Count; ii++)
                {
                    dest.Add(source[ii]);
                }
            }
        }

        /// <summary>
        /// A null test counts as equal only to an empty source. With matchOrder, the lists must
        /// agree element by element using Equals; without it, the counts must match and every
        /// source element must occur somewhere in test.
        /// </summary>
        public static bool Equivalent<T>(this List<T> source, List<T> test, bool matchOrder)
        {
            if (test == null)
                return source.Count == 0;

            if (source.Count != test.Count)
                return false;

            if (matchOrder)
            {
                for (int ii = 0; ii < source.Count; ii++)
                {
                    if (Equals(source[ii], test[ii]) == false)
                        return false;
                }
            }
            else
            {
                for (int ii = 0; ii < source.Count; ii++)
                {
                    T testElement = source[ii];
                    if (test.Contains(testElement) == false)
                        return false;
                }
            }

            return true;            
        }

        /// <summary>
        /// Picks uniformly with rand.Next, whose upper bound is exclusive, so any index from 0 to
        /// Count - 1 can be returned.
        /// </summary>
        public static T Random<T>(this List<T> list, System.Random rand) where T : class
        {
            if ((list == null) || (rand == null) || (list.Count == 0))
                return null;

            int listIndex = rand.Next(0, list.Count);
            return list[listIndex];
        }

        public static T Random<T>(this List<T> list, System.Random rand, T tryAvoid) where T : class
        {
            if (tryAvoid == null)
                return list.Random<T>(rand);
            else
            {
                if ((list == null) || (rand == null) || (list.Count == 0))
                    return null;

                // Each eligible entry gets weight 1. Null entries are skipped, and tryAvoid is
                // skipped only when the list holds more than one entry, so a one-element list can
                // still return it.
                Picker<T> picker = PickerManager.Instance.NewPicker<T>(rand, null, true);
                for (int ii = 0; ii < list.Count; ii++)
                {
                    T entry = list[ii];
                    if ((entry == null) || ((entry == tryAvoid) && (list.Count > 1)))
                        continue;

                    picker.Add(entry, 1);                    
                }

                T pick = null;
                picker.Choose(out pick, false);
                picker.Free();
                return pick;
            }
        }

        public static void AddUnique<T>(this List<T> list, T toAdd) where T : class
        {
            if (list.Contains(toAdd) == false)
                list.Add(toAdd);
        }
    }
}
