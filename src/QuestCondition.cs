using UnityEngine;

/// <summary>
/// A test a quest action makes before it runs; each kind of condition says what it tests.
/// </summary>
public abstract class QuestCondition : MonoBehaviour
{
    public abstract bool TestCondition(Quest quest, Quest.Event questEvent);
}
