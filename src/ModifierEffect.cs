/*
 * Component on effect actors spawned by a modifier: on initialization it can parent itself to the
 * owner's transform and, for Center and CenterStanding, moves to the owner's center of gravity
 * offset -0.1 on z; Base leaves the position as created.
 */
using UnityEngine;
using AssemblyCSharp;

public class ModifierEffect : MonoBehaviour
{
	public enum AttachmentPoint
	{
		Base						= 100,
		Center						= 200,
		CenterStanding				= 300,
	}

	public bool				PersistOverLifetime		= false;
	public bool				AttachToOwner			= true;
	public AttachmentPoint	AttachPoint				= AttachmentPoint.Center;

	public virtual void InitializeModifierEffect(Modifier modifier)
	{
		setPosition(modifier.Owner);
	}

	private void setPosition(Actor actor)
	{
		if (AttachToOwner)
		{
			transform.parent = actor.Trans;
		}

		Vector3 zOffset = new Vector3(0, 0, -0.1f);

		// Attach effect
		switch (AttachPoint)
		{
			case AttachmentPoint.Center:
			case AttachmentPoint.CenterStanding:
				transform.position = actor.CenterOfGravityWorld() + zOffset;
				break;
		}
	}
}
