using UnityEngine;

namespace AssemblyCSharp
{
	/// <summary>
	/// A component that saves and loads its own state through an Archive.
	/// </summary>
	public class ArchiveComponent : MonoBehaviour
	{
		/// <summary>
		/// Names the component's concrete type in save data, one value per type.
		/// </summary>
		public string ClassId { get { return GetType().FullName; } }

		public virtual bool Transfer(Archive archive)
		{
			return true;
		}
	}
}
