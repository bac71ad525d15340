/*
 * Shows an actor's combat strip, and passes the actor on to the attribute summary and spell point
 * displays when it is a Player. SetSubject moves property and hierarchy listening from the old
 * actor to the new one. Refresh then creates the strip from the prefab on first use, parents it
 * under CombatStripLocation, and fills it with the subject's values and health. Refresh and
 * SetHealth do nothing while the object is inactive in the hierarchy, and any child collection
 * being added or removed triggers another Refresh.
 */
using UnityEngine;
using AssemblyCSharp;

public class StatsUI : MonoBehaviour, IPropertyHierarchyListener, IPropertyListener
{
	public SpellPointsUI SpellPointsUI;
	public AttributeSummaryUI AttributeSummaryUI;
	public CombatStrip CombatStripPrefab;
	public Transform CombatStripLocation;

	public CombatStrip CombatStrip { get { return m_combatStrip; } }
	CombatStrip m_combatStrip;

  public static StatsUI Instance { get { return AvatarUI.Instance.StatsUI; } }
  
  public virtual void Awake()
	{
	}
	
	Actor m_subject;

	public void SetSubject(Actor subject)
	{
		if(m_subject == subject)
		{
			return;
		}
		
		// The subject's properties are listened to while it is shown, so a changed child
		// collection (equipment put on or taken off) refreshes the strip.
		if(m_subject != null)
		{
			m_subject.Properties.AddOrRemoveListener(this, false);
			m_subject.Properties.AddOrRemoveHierarchyListener(this, false);
		}
		m_subject = subject;
		if(m_subject != null)
		{
			m_subject.Properties.AddOrRemoveListener(this, true);
			m_subject.Properties.AddOrRemoveHierarchyListener(this, true);
		}
		
		Refresh();
		
		// For an actor that is not a Player the cast yields null, so SpellPointsUI drops its
		// subject and shows zero points.
		AttributeSummaryUI.SetSubject(subject as Player);
		SpellPointsUI.SetSubject(subject as Player);
	}

	public void SetHealth(float health, float healthMax)
	{
        if (gameObject.activeInHierarchy)
          m_combatStrip.SetHealth(health, healthMax);
	}
	
	public void Refresh()
	{
    if (!gameObject.activeInHierarchy)
      return;
      
	  if(m_subject == null)
    {
      return;
    }
    
    if(m_combatStrip == null)
    {
      m_combatStrip = Instantiate(CombatStripPrefab, CombatStripLocation.position, Quaternion.identity);
      if(m_combatStrip == null)
      {
        Debug.LogError("Unable to instance combat strip from prefab " + CombatStripPrefab);
        return;
      }
      m_combatStrip.transform.parent = CombatStripLocation;
    }
    
    m_combatStrip.SetValues(m_subject, null);
    
    SetHealth(
      m_subject.Properties.GetFloat(Property.Health),
      m_subject.Properties.GetFloat(Property.HealthMax));
	}
	
	public void OnAttributes()
	{
		Vector3 posNearby = CameraManager.Instance.UICamera.WorldToScreenPoint(transform.position);
		AttributesUI.Instance.Open(posNearby);
	}

	
	public virtual void OnPropertyChanged(PropertyChange change)
	{
		// Only a mismatched owner is acted on, and only with an error log; refreshes come from
		// hierarchy changes instead.
		if(m_subject != change.Collection.Owner as Actor)
		{
			Debug.LogError(string.Format("StatsUI is receiving property changes for {0} but our subject is {1}", change.Collection, m_subject));
			return;
		}
	}
	
	public void OnPropertyHierarchyChanged(PropertyCollection collection, PropertyCollection child, bool wasAdded)
	{
		Refresh();
	}
	
} // StatsUI
