/*
 * Tints the optional flock animator with a given color, if assigned.
 */
using UnityEngine;

public class GhostForm : MonoBehaviour
{
	public FlockAnimator FlockAnimator;
	public void InitializeFlock(Color color)
	{
		if (FlockAnimator != null)
		{
			FlockAnimator.SetBaseColor(color);
		}
	}
}
