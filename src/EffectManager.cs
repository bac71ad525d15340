using AssemblyCSharp;
using UnityEngine;

/// <summary>
/// Makes the passing visual effects of the map in play.
/// </summary>
public class EffectManager : MonoBehaviour
{
    private const float kEffectSeconds = 1f;

    /// <summary>
    /// Shown where an actor teleports; its light, if it has one, takes the effect's colour.
    /// </summary>
    public GameObject TeleportEffectPrefab;

    /// <summary>
    /// Puffs where an actor is summoned.
    /// </summary>
    public GameObject SmokePlumePrefab;

    /// <summary>
    /// The sparkle of an upgrade or enchantment, and its sound.
    /// </summary>
    public PackedSpriteEx UpgradeEffectPrefab;
    public Sound SoundUpgrade;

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
        GameObject effect = showOnCell(TeleportEffectPrefab, coord, "teleport effect");
        TileLight light = (effect != null) ? effect.GetComponent<TileLight>() : null;
        if (light != null)
        {
            light.Color = color;
        }
    }

    /// <summary>
    /// A sprite from the prefab under parent at the local position, on the layer and in the
    /// colour, gone after the duration.
    /// </summary>
    public PackedSpriteEx CreateOneShotSprite(PackedSpriteEx prefab, Transform parent, Vector3 localPosition, System.TimeSpan duration, int layer, Color color)
    {
        PackedSpriteEx sprite = Object.Instantiate(prefab, parent);
        sprite.transform.localPosition = localPosition;
        sprite.gameObject.SwitchToLayer(layer, true);
        sprite.Color = color;
        Object.Destroy(sprite.gameObject, (float)duration.TotalSeconds);
        return sprite;
    }

    /// <summary>
    /// The upgrade sparkle for a second under parent at the local position, on parent's layer,
    /// with its sound when playAudio.
    /// </summary>
    public void PlayUpgradeEffect(Transform parent, Vector3 localPosition, bool playAudio)
    {
        CreateOneShotSprite(UpgradeEffectPrefab, parent, localPosition, System.TimeSpan.FromSeconds(kEffectSeconds), parent.gameObject.layer, UpgradeEffectPrefab.Color);
        if (playAudio && SoundUpgrade != null)
        {
            SoundUpgrade.Play();
        }
    }

    /// <summary>
    /// The upgrade sparkle on the text: at its middle, or its left or right end as aligned.
    /// </summary>
    public void PlayUpgradeEffect(SpriteTextEx text, SpriteTextEx.TextAlignment alignment, bool playAudio)
    {
        Bounds bounds = text.DrawableLocalBounds();
        Vector3 position = bounds.center;
        if (alignment == SpriteTextEx.TextAlignment.Left)
        {
            position.x = bounds.min.x;
        }
        else if (alignment == SpriteTextEx.TextAlignment.Right)
        {
            position.x = bounds.max.x;
        }
        PlayUpgradeEffect(text.transform, position, playAudio);
    }

    /// <summary>
    /// Shows the smoke plume on the cell at coord of the current map for a second.
    /// </summary>
    public void CreateSmokePlume(MapCoord coord)
    {
        showOnCell(SmokePlumePrefab, coord, "smoke plume");
    }

    /// <summary>
    /// The effect made on the cell at coord of the current map, gone after a second; null, with an
    /// error, when there is no map or no prefab.
    /// </summary>
    private GameObject showOnCell(GameObject prefab, MapCoord coord, string what)
    {
        Map map = Map.Instance;
        if (map == null || prefab == null)
        {
            Debug.LogError("No map or no " + what + " to show at " + coord);
            return null;
        }
        GameObject effect = Object.Instantiate(prefab, map.transform);
        effect.transform.position = map.MapToWorld(coord);
        Object.Destroy(effect, kEffectSeconds);
        return effect;
    }
}
