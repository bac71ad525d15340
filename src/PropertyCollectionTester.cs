/*
 * On Start, builds a standalone owner with its own PropertyCollection, sets RankBase to 1 and
 * HealthBonusOfRank to 0.5, then reads HealthMax and logs it. HealthMax itself is never set here.
 */
using UnityEngine;

public class PropertyCollectionTester : MonoBehaviour
{
	public DamageType MeleeDamageType;
	public DamageType FireDamageType;
	public DamageType WaterDamageType;
	public DamageType EarthDamageType;
	public DamageType CosmicDamageType;

	public SkillPrototype ElectricFieldSkill;
	public SkillPrototype FireballSkill;
	public SkillPrototype QuakeSkill;

	virtual public void Start()
	{

		PropertyOwner owner = new PropertyOwner();
		owner.Properties.SetInt(AssemblyCSharp.Property.RankBase, 1);
		owner.Properties.SetFloat(AssemblyCSharp.Property.HealthBonusOfRank, 0.5f);
		float healthMax = owner.Properties.GetFloat(AssemblyCSharp.Property.HealthMax);
		Debug.Log("MaxHealth=" + healthMax);
	}

	/// <summary>
	/// The nested owner passes itself to the PropertyCollection constructor, so the collection has
	/// an owner; its listener callback does nothing.
	/// </summary>
	class PropertyOwner : AssemblyCSharp.IPropertyListener, AssemblyCSharp.IPropertyOwner
	{
		public PropertyOwner()
		{
			Properties = new AssemblyCSharp.PropertyCollection(this);
		}
			
		public AssemblyCSharp.PropertyCollection Properties
		{
			get;
			private set;
		}

		virtual public void OnPropertyChanged(AssemblyCSharp.PropertyChange change)
		{
			
		}
	}
};
