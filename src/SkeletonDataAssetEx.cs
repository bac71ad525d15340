using UnityEngine;

public class SkeletonDataAssetEx : SkeletonDataAsset
{
	public string[] TimeScaleAnimationNames;
	public float[] TimeScaleValues;

	// Return the timeScale value for the desired animation. returns 1 if the animation can't be found
	public float GetTimeScale (string animationName)
	{
		if (TimeScaleAnimationNames != null)
		{
			int numScalers = TimeScaleAnimationNames.Length;
			for (int i = 0; i < numScalers; ++i)
			{
				// Names and values are matched by index, so TimeScaleValues must be at least as
				// long. The first matching name wins.
				if (TimeScaleAnimationNames[i] == animationName)
				{
					return TimeScaleValues[i];
				}
			}
		}
		return 1;
	}
}
