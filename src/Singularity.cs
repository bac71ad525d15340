/*
 * Actor whose orbiting rotators spin only while the object is visible, switched by Unity's
 * OnBecameVisible and OnBecameInvisible callbacks. A looping sound fades in and out over half a
 * second through a controller that is created on the first AudioStart. Missiles aim at a point
 * slightly offset from the transform.
 */
using Assets.Events;
using System;
using System.Collections.Generic;
using UnityEngine;

public class Singularity : Actor
{
    private const float c_volumeFadeTimeInSeconds = 0.5f;

    public List<Rotator> Orbitals;
    public AudioSource SoundLoop;
    public ParticleSystem VacuumParticles;

    private AssemblyCSharp.AudioSourceController m_soundLoopController;

    public Singularity()
        : base()
    {

    }

    public override void Start()
    {
        base.Start();
    }

    public void AudioStart()
    {
        // The controller is created lazily; if SoundLoop is null, AudioStart and AudioStop both do
        // nothing.
        if (m_soundLoopController == null && SoundLoop != null)
        {
            m_soundLoopController = new AssemblyCSharp.AudioSourceController(SoundLoop);
        }

        if (m_soundLoopController != null)
        {
            m_soundLoopController.FadeIn(TimeSpan.FromSeconds(c_volumeFadeTimeInSeconds), 1f);
        }
    }

    public void AudioStop()
    {
        // Calling AudioStop before any AudioStart does nothing, since no controller exists yet.
        if (m_soundLoopController != null)
        {
            m_soundLoopController.FadeOut(TimeSpan.FromSeconds(c_volumeFadeTimeInSeconds));
        }
    }

    private void OnBecameVisible()
    {
        // When visible, activate orbital's rotation
        activateOrbitals(true);
    }

    private void OnBecameInvisible()
    {
        // When invisible, deactivate orbital's rotation
        activateOrbitals(false);
    }

    private void activateOrbitals(bool activate)
    {
        // A null list is skipped, but null entries in the list are not checked.
        if (Orbitals != null)
        {
            for (int i = 0; i < Orbitals.Count; i++)
            {
                Orbitals[i].SetRotationActive(activate);
            }
        }
    }

    public override Vector3 GetMissilePointWorld()
    {
        // The offset is 0.25 along world z, so a position of (1,0,2) gives an aim point of
        // (1,0,2.25).
        return Trans.position + new Vector3(0.0f, 0.0f, 0.25f);
    }
}
