using AssemblyCSharp;
using UnityEngine;

/// <summary>
/// The colours a map's cells are tinted with. A level gets its own copy of the chosen prefab.
/// </summary>
public class CellSetColors : MonoBehaviour
{
    public Color FloorColors = Color.white;
    public Color RoomEdgeColors = Color.white;
    /// <summary>
    /// Tint the whole map in one colour of a random hue.
    /// </summary>
    public bool RandomMonoColor;

    /// <summary>
    /// The prefab this copy was made from; null on a prefab.
    /// </summary>
    public CellSetColors ParentPrefab { get; private set; }

    public static CellSetColors InstanceColors(CellSetColors prefab, Level level)
    {
        CellSetColors colors = Object.Instantiate(prefab, level.transform);
        colors.ParentPrefab = prefab;
        return colors;
    }

    public void SetMonoColor(Color color)
    {
        FloorColors = color;
        RoomEdgeColors = color;
    }

    /// <summary>
    /// A colour of the given hue (0..1), or of a random hue when hue is negative, at the
    /// floor colour's saturation and brightness.
    /// </summary>
    public Color SelectMonoColor(float hue)
    {
        if (hue < 0f)
        {
            hue = Random.value;
        }
        float max = Mathf.Max(FloorColors.r, Mathf.Max(FloorColors.g, FloorColors.b));
        float min = Mathf.Min(FloorColors.r, Mathf.Min(FloorColors.g, FloorColors.b));
        float saturation = (max > 0f) ? (max - min) / max : 0f;
        return new Color(hueChannel(hue + 1f / 3f, saturation, max), hueChannel(hue, saturation, max), hueChannel(hue - 1f / 3f, saturation, max), FloorColors.a);
    }

    private static float hueChannel(float hue, float saturation, float value)
    {
        float h = (hue % 1f + 1f) % 1f * 6f;
        float k = Mathf.Clamp(Mathf.Abs(h - 3f) - 1f, 0f, 1f);
        return value * (1f - saturation + saturation * k);
    }
}
