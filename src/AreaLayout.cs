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
        Area area = Areas.Find(a => a != null && a.Id == areaId);
        if (area == null)
        {
            Debug.LogError("No area " + areaId + " to unlock");
            return;
        }
        area.Unlock();
    }
}
