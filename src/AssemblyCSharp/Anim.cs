namespace AssemblyCSharp
{
	/// <summary>
	/// The animations an actor can play and the events its animations raise. Both enums are
	/// stored by number in prefabs, so new members go at the end.
	/// </summary>
	public class Anim
	{
		public enum Id
		{
			Invalid,
			Idle_01,
			LowHealth_01,
			Summoned_01,
			Magic_Loop_01_Loop,
			Magic_Loop_01_End,
			Attack_01,
		}

		/// <summary>
		/// Contact is the moment an animation's deed lands; End follows when it stops playing and
		/// Complete last, when its actor is done with it.
		/// </summary>
		public enum Event
		{
			Contact,
			End,
			Complete,
			WardrobeEffectOn,
			WardrobeEffectOff,
		}
	}
}
