using UnityEngine;

/// <summary>
/// A kind of creature shared by the prefabs of several agents, so population can tell that they
/// belong together.
/// </summary>
public class AgentFamily : MonoBehaviour
{
}
