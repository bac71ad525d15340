using UnityEngine;
using System;
using AssemblyCSharp;


/// <summary>
/// Runtime state for one stat, cloned from a prefab by the achievement manager. Value decides which
/// of the two fields is in use.
/// </summary>
public class AchievementStat 
    : MonoBehaviour
{
    /// <summary>
    /// Identifiers of the achievement stats.  The names are used as the stat
    /// names on the platform layer (e.g. Steam).
    /// </summary>
    public enum Id : int
    {
        /// <summary>
        /// This must always be set or we have a programming error that needs to be fixed
        /// </summary>
        Invalid             =   0,
        /// <summary>
        /// Set to the manager's current version after every load from Steam.
        /// </summary>
        Version             =   100,
        
        /// <summary>
        /// Tracking of mimics discovered, could be any mimic.
        /// </summary>
        MimicDiscoveredCount = 200,

        /// <summary>
        /// Counts the number of greedlings that player has killed. 
        /// </summary>
        GreedlingKilledCount = 300,

        /// <summary>
        /// Counts the number of corrosive hallucinations killed
        /// </summary>
        HallucinationKilledCount = 400
    };

    public enum ValueType
    {
        Integer,
        Float,
        MovingAverage
    };


    /// <summary>
    /// Statistic ID for publicly exposed stats, make certain they map correctly
    /// to steam stat ids.
    /// </summary>
    public Id       StatId;

    /// <summary>
    /// Indicates type of value this class currently holds
    /// </summary>
    public ValueType Value;

    private int m_intValue;
    private float m_floatValue;

    public int IntValue
    {
        get { return m_intValue; }
    }

    public float FloatValue
    {
        get { return m_floatValue; }
    }

    /// <summary>
    /// Increments a stat
    /// </summary>
    /// <returns>true if an incremet occured, false if not</returns>
    public bool Increment()
    {
        if ( Value != ValueType.Integer )
        {
            Debug.LogErrorFormat("Stat {0} is not an integer stat, cannot incremenet", this );
            return false;
        }
        // There is no overflow check. At int.MaxValue the default unchecked arithmetic wraps to
        // int.MinValue.
        m_intValue++;
        return true;
    }

    /// <summary>
    /// Sets an integer stat
    /// </summary>
    /// <param name="intValue"></param>
    /// <returns>true if stat is set false if not</returns>
    public bool SetInt(int intValue)
    {
        if ( Value != ValueType.Integer )
        {
            Debug.LogErrorFormat("Stat {0} is not an integer stat", this );
            return false;
        }
        m_intValue = intValue;
        return true;
    }

    /// <summary>
    /// Gets an integer stat
    /// </summary>
    /// <returns></returns>
    public int GetInt()
    {
        if ( Value != ValueType.Integer )
        {
            Debug.LogErrorFormat("Stat {0} is not an integer stat", this);
            // A wrong-type read logs and returns 0, so a 0 alone does not prove the stat is 0.
            return 0;
        }
        return m_intValue;
    }

    /// <summary>
    /// Sets a float stat
    /// </summary>
    /// <param name="floatValue"></param>
    /// <returns>true if stat is set, false if not</returns>
    public bool SetFloat(float floatValue)
    {
        if ( Value != ValueType.Float )
        {
            Debug.LogErrorFormat("Stat {0} is not an float stat", this);
            return false;
        }
        m_floatValue = floatValue;
        return true;
    }


    public float GetFloat()
    {
        if ( Value != ValueType.Float )
        {
            Debug.LogErrorFormat("Stat {0} is not an float stat", this);
            // A wrong-type read logs and returns 0, the same as GetInt.
            return 0.0f;
        }
        return m_floatValue;
    }
}
