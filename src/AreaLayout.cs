using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The areas the town is divided into.
/// </summary>
[System.Serializable]
public class AreaLayout
{
    public List<Area> Areas = new List<Area>();

    /// <summary>
    /// Unlocks the area of the id; an unknown id is an error.
    /// </summary>
    public void UnlockArea(int areaId)
    {
        foreach (Area area in Areas)
        {
            if (area != null && area.Id == areaId)
            {
                area.Unlock();
                return;
            }
        }
        Debug.LogError("No area " + areaId + " to unlock");
    }
}
