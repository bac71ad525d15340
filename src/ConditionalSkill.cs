using UnityEngine;

/// <summary>
/// A skill an actor gets only under a condition, such as the quality it was made with.
/// </summary>
public class ConditionalSkill : MonoBehaviour
{
}
