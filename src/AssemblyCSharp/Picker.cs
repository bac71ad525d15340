using System.Collections.Generic;
using System;
using UnityEngine;


//! Contains a list of potential weighted random choices. Picker.Choose will return 
//! a weighted random entry in the list. Allows choices to be programatically added or
//! removed.
namespace AssemblyCSharp
{
    /// <summary>
    /// Choices and weights are parallel lists: entry i of one belongs with entry i of the other.
    /// The lists come from Initialize, so a Picker built with the constructor alone has no lists
    /// until then.
    /// </summary>
    public class Picker<ContentType>
    {
        // We need a quick way to get a content type at a specific index.
        private List<ContentType> m_choices;

        // We need a quick way to get the weight at a specific index.
        private List<int> m_weights;

        // Return the case whether we are pooled or not
        public PickerManager PooledPickerManager { get; private set; }

        // Test whether this picker is pooled or not
        public bool IsPooled { get { return PooledPickerManager != null; } }

        public Picker()
        { }

        /// <summary>
        /// Needs bound lists. Between UnbindLists and the next Initialize, m_choices is null.
        /// </summary>
        public int NumChoices { get { return m_choices.Count; } }

        public ContentType this[int index]
        {
            get
            {
                // Out-of-range or unbound access returns default(ContentType) rather than
                // throwing. Note that this is not m_invalidElement.
                if (m_choices != null && index >= 0 && index < m_choices.Count)
                {
                    return m_choices[index];
                }

                return default(ContentType);
            }
        }

        // How the picker indicates that it failed to chose a valid weighted election.
        private ContentType m_invalidElement;

        private System.Random m_random;

        // Cached value of the total weights of each choice within the list.
        private int m_totalWeight;

        /// <summary>
        /// Takes over the given lists and sets the cached total to 0 without reading them, so the
        /// lists must be empty or the total will not match their weights.
        /// </summary>
        public void Initialize(System.Random random, ContentType invalidElement, List<ContentType> contentList, List<int> weightList, PickerManager pooledPickerManager)
        {
            m_choices = contentList;
            m_weights = weightList;
            m_invalidElement = invalidElement;
            m_random = random;
            m_totalWeight = 0;
            PooledPickerManager = pooledPickerManager;
        }

        // Removes all choices from the list and resets the cached weight to zero.
        public void Clear()
        {
            m_choices.Clear();
            m_weights.Clear();
            m_totalWeight = 0;
        }

        /// <summary>
        /// Hands the lists back to the caller and leaves the picker unusable until Initialize runs
        /// again. FreePicker uses this to return the lists to their pools.
        /// </summary>
        public void UnbindLists(out List<ContentType> contentList, out List<int> weightList)
        {
            contentList = m_choices;
            weightList = m_weights;
            m_choices = null;
            m_weights = null;
            m_invalidElement = default(ContentType);
            m_random = null;
            m_totalWeight = 0;
        }

        // Adds an (option, weight) pair to the potential choices, updates the cache.
        public void Add(ContentType choice, int weight = 1)
        {
            // A zero weight could never be drawn, so it takes no slot.
            if (weight == 0)
            {
                return;
            }

            m_choices.Add(choice);
            m_weights.Add(weight);
            m_totalWeight += weight;
        }

        // Tests if the specified choice is containted in the list of elements.
        // ("in" is a reserved language feature)
        public bool Contains(ContentType choice)
        {
            for (int i = 0; i < m_choices.Count; ++i)
            {
                if (m_choices[i].Equals(choice))
                {
                    return true;
                }
            }
            return false;
        }

        // Makes a weighted random choice. If the value of "remove" is true, 
        // the choice is removed from the Picker once it has been chosen.
        // If no pair could be chosen successfully, false is returned, otherwise true is returned.
        public bool Choose(out ContentType result, bool remove = false)
        {
            int _resultIndex;
            return doChoose(out result, remove, out _resultIndex);
        }

        // You can call ChooseEx to easily get the index of the chosen result
        // Makes a weighted random choice. If the value of "remove" is true, 
        // the choice is removed from the Picker once it has been chosen.
        // If no pair could be chosen successfully, false is returned, otherwise true is returned.
        public bool ChooseEx(out ContentType result, bool remove, out int indexChosen)
        {
            return doChoose(out result, remove, out indexChosen);
        }

        private bool doChoose(out ContentType result, bool remove, out int indexChosen)
        {
            // On failure the caller gets the invalid element and index -1.
            result = m_invalidElement;
            indexChosen = -1;
            // Nothing can be drawn from an empty picker or one whose total weight is not positive.
            if (m_choices.Count > 0 && m_totalWeight > 0)
            {
                // Find a random number between 1 and total weight
                int rnd = m_random.Next(1, (m_totalWeight+1));

                int curr = 0;
                for (int i = 0; i < m_weights.Count; ++i)
                {
                    int weight = m_weights[i];
                    if (weight <= 0)
                    {
                        // Do not choose zero or less weighted items.
                        continue;
                    }
                    curr += weight;
                    if (curr >= rnd)
                    {
                        result = m_choices[i];
                        indexChosen = i;
                        break;
                    }
                }

                if (indexChosen != -1 && remove)
                {
                    RemoveAt(indexChosen);
                }

                return true;
            }
            return false;
        }

        /// <summary>
        /// Removal swaps the entry with the last one, so it takes constant time but moves the
        /// former last entry to this index. Any index saved earlier from ChooseEx may now point at
        /// a different choice.
        /// </summary>
        public void RemoveAt(int index)
        {
            // A mismatch is only logged, and the removal still goes ahead.
            if (m_choices.Count != m_weights.Count)
            {
                Debug.LogError("Picker choice and weight mismatch!");
            }

            if(index < 0 || index >= m_choices.Count)
            {
                Debug.LogError(String.Format("Invalid index {0} to remove from picker", index));
                return;
            }


            // We want to perform a swap in the magical easy case of the remove element
            // being anything but the last element!

            int lastIndex = m_choices.Count - 1;
            if(index < lastIndex)
            {

                // Swap the choices!
                ContentType temp = m_choices[index];
                m_choices[index] = m_choices[lastIndex];
                m_choices[lastIndex] = temp;

                // Swap the weights
                int tempWeight = m_weights[index];
                m_weights[index] = m_weights[lastIndex];
                m_weights[lastIndex] = tempWeight;
            }


            // After the swap, lastIndex holds the removed entry's weight, so this must run before
            // the lists shrink.
            m_totalWeight -= m_weights[lastIndex];

            m_choices.RemoveAt(lastIndex);
            m_weights.RemoveAt(lastIndex);
        }

        /// <summary>
        /// Only pooled pickers are returned, and their lists are unbound. Do not use the picker
        /// after this. Unpooled pickers are left as they are.
        /// </summary>
        public void Free()
        {
            if (IsPooled)
            {
                PooledPickerManager.FreePicker(this);
            }
        }
    }
}
