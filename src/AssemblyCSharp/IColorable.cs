using UnityEngine;

namespace AssemblyCSharp
{
	/// <summary>
	/// Something whose colour can be set as a whole, alpha included, so a ColorTween can drive it.
	/// </summary>
	public interface IColorable
	{
		void ColorableSetColor(Color color);
	}
}
