using UnityEngine;

public partial class Player
{
    /// <summary>
    /// Shows a copy of the decal over the view, on the UI camera, for the given number of turns.
    /// </summary>
    public void AddScreenDecal(ScreenDecal decalPrefab, int turns)
    {
        ScreenDecal decal = Object.Instantiate(decalPrefab, CameraManager.Instance.UICamera.transform);
        decal.ShowForTurns(turns);
    }
}
