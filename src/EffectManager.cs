using UnityEngine;

/// <summary>
/// Makes the passing visual effects of the map in play.
/// </summary>
public class EffectManager : MonoBehaviour
{
    private const float kTeleportEffectSeconds = 1f;

    /// <summary>
    /// Shown where an actor teleports; its light, if it has one, takes the effect's colour.
    /// </summary>
    public GameObject TeleportEffectPrefab;

    /// <summary>
    /// Puffs where an actor is summoned.
    /// </summary>
    public GameObject SmokePlumePrefab;

    /// <summary>
    /// Null when the game was made without effects.
    /// </summary>
    public static EffectManager Instance
    {
        get
        {
            Game game = Game.Instance;
            return (game != null) ? game.EffectManager : null;
        }
    }

    /// <summary>
    /// Shows the teleport effect on the cell at coord of the current map, in the colour, for a
    /// second.
    /// </summary>
    public void CreateTeleportEffect(MapCoord coord, Color color)
    {
        Map map = Map.Instance as Map;
        if (map == null || TeleportEffectPrefab == null)
        {
            Debug.LogError("No map or no teleport effect to show at " + coord);
            return;
        }
        GameObject effect = Object.Instantiate(TeleportEffectPrefab, map.transform);
        effect.transform.position = map.MapToWorld(coord);
        TileLight light = effect.GetComponent<TileLight>();
        if (light != null)
        {
            light.Color = color;
        }
        Object.Destroy(effect, kTeleportEffectSeconds);
    }

    /// <summary>
    /// Shows the smoke plume on the cell at coord of the current map for a second.
    /// </summary>
    public void CreateSmokePlume(MapCoord coord)
    {
        Map map = Map.Instance as Map;
        if (map == null || SmokePlumePrefab == null)
        {
            Debug.LogError("No map or no smoke plume to show at " + coord);
            return;
        }
        GameObject effect = Object.Instantiate(SmokePlumePrefab, map.transform);
        effect.transform.position = map.MapToWorld(coord);
        Object.Destroy(effect, kTeleportEffectSeconds);
    }
}
