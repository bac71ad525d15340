namespace AssemblyCSharp
{
	/// <summary>
	/// Something whose alpha can be set and read as a whole, so FadableManager can fade it.
	/// </summary>
	public interface IFadable
	{
		void FadableSetAlpha(float alpha);

		float FadableGetAlpha();
	}
}
