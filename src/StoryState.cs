using UnityEngine;

/// <summary>
/// A point the story reaches; content can wait for it to be activated.
/// </summary>
public class StoryState : MonoBehaviour
{
}
