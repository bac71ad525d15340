using UnityEngine;

public static class GameObjectExtensions
{
    /// <summary>
    /// Puts the object, and with recursive everything under it, on the layer; returns the layer
    /// the object was on.
    /// </summary>
    public static int SwitchToLayer(this GameObject gameObject, Render.Layer layer, bool recursive)
    {
        int previous = gameObject.layer;
        gameObject.layer = (int)layer;
        if (recursive)
        {
            foreach (Transform child in gameObject.transform)
            {
                child.gameObject.SwitchToLayer(layer, true);
            }
        }
        return previous;
    }
}
