using System.Collections.Generic;
using AssemblyCSharp;
using UnityEngine;

/// <summary>
/// The lines an actor says at moments of its life; each time one of the moment's lines, at random.
/// </summary>
public class QuipSet : MonoBehaviour
{
    public enum QuipId
    {
        Death,
        Wander,
    }

    public List<LocalizedText> Death = new List<LocalizedText>();
    public List<LocalizedText> Wander = new List<LocalizedText>();

    /// <summary>
    /// Said when the actor leaves its party through an exit.
    /// </summary>
    public List<LocalizedText> Depart = new List<LocalizedText>();

    /// <summary>
    /// The speaker says one of the moment's lines, blocking as SpeakNotLocalized does; false when
    /// the moment has none.
    /// </summary>
    public bool Say(Actor speaker, QuipId id, bool blocking)
    {
        List<LocalizedText> lines = (id == QuipId.Death) ? Death : Wander;
        LocalizedText line = lines.Random(speaker.Random, null);
        if (line == null)
        {
            return false;
        }
        speaker.SpeakNotLocalized(line.Translate(LocalizedText.TranslateFlag.None), blocking);
        return true;
    }
}
