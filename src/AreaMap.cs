using UnityEngine;

/// <summary>
/// The town's areas, in the town scene. It hands itself to the town's manager as it wakes, so the
/// scene's game logic must be made before it.
/// </summary>
public class AreaMap : MonoBehaviour
{
    public AreaLayout AreaLayout = new AreaLayout();

    void Awake()
    {
        TownManager town = TownManager.Instance;
        if (town == null)
        {
            Debug.LogError("No town for area map " + this);
            return;
        }
        town.SetMap(this);
    }
}
