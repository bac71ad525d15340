/*
 * Play-mode tests of music, pooled sound effects and skeleton animation timing, driven by the Boot
 * helpers that set up a scene or a dungeon and step frames. Sounds and test actors are GameObjects
 * parented under s_prefabs, which Boot.Gauntlet fills through its out argument, so each test that
 * calls sound runs Gauntlet first. Timings convert at 60 frames a second, as 150 frames making 2.5
 * s shows. Animation tests insert hand-built Spine animations with Contact events and check when
 * damage lands and which events a listener hears.
 */
using System.Collections.Generic;
using AssemblyCSharp;
using UnityEngine;
using Xunit;

public class AudioTests
{
    /// <summary>
    /// Shared parent for built objects; it is static and overwritten by each test's Boot.Gauntlet
    /// call.
    /// </summary>
    static Transform s_prefabs;

    /// <summary>
    /// Builds a Sound with one clip per given length, every clip named after the sound; with no
    /// lengths the clip list is empty, which the failed-play test uses.
    /// </summary>
    static Sound sound(string name, params float[] clipLengths)
    {
        Sound sound = new GameObject(name).AddComponent<Sound>();
        sound.transform.SetParent(s_prefabs, false);
        sound.AudioClips = new List<AudioClip>();
        foreach (float length in clipLengths)
            sound.AudioClips.Add(new AudioClip { name = name, length = length });
        return sound;
    }

    /// <summary>
    /// The actor's skeleton plays these animations in place of its own of the same names, and
    /// Magic_Loop_01_End and Attack_01 at twice their speed.
    /// </summary>
    static void skeleton(Actor actor, params Spine.Animation[] animations)
    {
        SkeletonDataAssetEx data = (SkeletonDataAssetEx)actor.GetComponentInChildren<SkeletonAnimationEx>().skeletonDataAsset;
        data.SkeletonData.Animations.InsertRange(0, animations);
        // Names and values are given in matching order, one scale per name.
        data.TimeScaleAnimationNames = new[] { "Magic_Loop_01_End", "Attack_01" };
        data.TimeScaleValues = new[] { 2f, 2f };
    }

    /// <summary>
    /// A Spine animation named after the Anim.Id, so the actor maps it back to that id, with a
    /// single Contact event contactTime seconds in.
    /// </summary>
    static Spine.Animation animation(Anim.Id id, float duration, float contactTime)
    {
        Spine.Animation animation = new Spine.Animation(id.ToString(), duration);
        animation.Events.Add(new Spine.Event(contactTime, new Spine.EventData("Contact")));
        return animation;
    }

    /// <summary>
    /// Records each event as "id event" in arrival order, so the tests can compare the whole
    /// sequence.
    /// </summary>
    class Listener : IAnimationListener
    {
        public List<string> Heard = new List<string>();
        public void AnimationListenerExternallyUnregistered(IAnimatable animatable) { }
        public void AnimationListenerOnEvent(IAnimatable animatable, Anim.Id animId, Anim.Event animEvent)
        {
            Heard.Add(animId + " " + animEvent);
        }
    }

    [Fact]
    public void MusicLoopsCrossFadesMutesAndResumesAndStopsWithAFade()
    {
        Boot.Scene();
        MusicManager music = MusicManager.Instance;
        AudioSource source = music.GetComponent<AudioSource>();
        AudioClip day = new AudioClip { name = "Day", length = 2f };
        AudioClip night = new AudioClip { name = "Night", length = 3f };

        // 0.5 is the fade time: volume is back at 1 by the check after 150 frames.
        music.Play(MusicManager.MusicPosition.Start, day, 0.5f);
        Boot.Frames(150);
        Assert.Same(day, source.clip);
        Assert.Equal(1f, source.volume);
        // 2.5 s into a 2 s loop.
        Assert.InRange(source.time, 0.45f, 0.55f);

        // The cross-fade takes 0.5 s: 15 frames (0.25 s) in, day is still playing at about half
        // volume; by 60 frames night has replaced it at full volume.
        music.Play(MusicManager.MusicPosition.Start, night, 0.5f);
        Boot.Frames(15);
        Assert.Same(day, source.clip);
        Assert.InRange(source.volume, 0.4f, 0.6f);
        Boot.Frames(45);
        Assert.Same(night, source.clip);
        Assert.Equal(1f, source.volume);

        // Muting stops the source but remembers the clip and how far it had played.
        music.Mute(true);
        Boot.Frames(1);
        Assert.False(music.IsPlaying());
        Assert.Same(night, music.LastAudioClipPrefab);
        float heardTo = music.LastAudioClipTime;
        Assert.True(heardTo > 0f);
        // Unmuting plays again at once, with no frame step, from exactly the remembered time.
        music.Mute(false);
        Assert.True(music.IsPlaying());
        Assert.Equal(heardTo, source.time);

        Boot.Frames(2);
        // The 0.5 s stop keeps playing while it fades: 15 frames (0.25 s) in it still plays, and
        // after 35 it has stopped and is no longer stopping.
        music.Stop(0.5f);
        Assert.True(music.IsStopping());
        Boot.Frames(15);
        Assert.True(music.IsPlaying());
        Boot.Frames(20);
        Assert.False(music.IsPlaying());
        Assert.False(music.IsStopping());
    }

    [Fact]
    public void WithMusicOffAPlayOnlySetsWhereItResumes()
    {
        Boot.Scene();
        MusicManager music = MusicManager.Instance;
        AudioClip day = new AudioClip { name = "Day", length = 2f };
        // With music disabled, a Play at the explicit time 1.5 only records the clip and the time;
        // nothing sounds until music is enabled and unmuted, and it then starts at 1.5.
        AppSettings.Instance.MusicEnabled = false;

        music.Play(MusicManager.MusicPosition.ExplicitTime, day, 0.5f, 1.5f);
        Boot.Frames(2);
        Assert.False(music.IsPlaying());
        Assert.Same(day, music.LastAudioClipPrefab);

        AppSettings.Instance.MusicEnabled = true;
        music.Mute(false);
        Assert.True(music.IsPlaying());
        Assert.Equal(1.5f, music.GetComponent<AudioSource>().time);
    }

    [Fact]
    public void AUISoundAndAWorldSoundPlayFromTheirPoolsOncePerFrameAndGoBackWhenDone()
    {
        Player player = Boot.Gauntlet(out s_prefabs);
        Sound click = sound("Click", 0.1f);
        Sound step = sound("Step", 0.1f);

        // With no coordinate, Play uses the UI pool; a second play of the same sound in the same
        // frame returns null.
        SoundContainer ui = click.Play();
        Assert.True(ui.GetComponent<AudioSource>().isPlaying);
        Assert.Null(click.Play());
        // With a map coordinate it is a WorldSound, placed at that cell's world position.
        SoundContainer world = step.Play(player.Coord);
        Assert.IsType<WorldSound>(world);
        Assert.Equal(player.Map.MapToWorld(player.Coord), world.transform.position);
        Assert.Null(step.Play(player.Coord));

        // 8 frames (about 0.13 s) outlast the 0.1 s clips, so both containers finish, go inactive
        // back into their pools, and the next plays get the same containers back.
        Boot.Frames(8);
        Assert.False(ui.gameObject.activeSelf);
        Assert.False(world.gameObject.activeSelf);
        Assert.Same(ui, click.Play());
        Assert.Same(world, step.Play(player.Coord));
    }

    [Fact]
    public void AFailedPlayFreesItsContainerEvenWhenTheLastPlayKeptIt()
    {
        Boot.Gauntlet(out s_prefabs);
        Sound click = sound("Click", 0.1f);
        // DisableFreeOnComplete keeps the container active after Stop, so it has to be freed by
        // hand.
        SoundContainer kept = click.Play(0, SoundContainer.Flag.DisableFreeOnComplete);
        kept.Stop();
        Assert.True(kept.gameObject.activeSelf);
        UISoundManager.Instance.FreeSound((UISound)kept);

        // A sound with no clips fails to play; a frame later click gets the same container again,
        // so the failure left that container free in the pool.
        Assert.Null(sound("Silent").Play());
        Boot.Frames(1);
        Assert.Same(kept, click.Play());
    }

    [Fact]
    public void AnActorsSkeletonPlaysTheStrikeAtItsTimeScalePausesAndRaisesContactToTheAction()
    {
        Player player = Boot.Gauntlet(out s_prefabs);
        // A bare enemy that borrows the player's class, on a team of its own.
        Actor enemy = new GameObject("Dummy").AddComponent<Actor>();
        enemy.transform.SetParent(s_prefabs, false);
        enemy.ActorClassPrefab = player.ActorClassPrefab;
        enemy.TeamPrefab = new GameObject("Monsters").AddComponent<Team>();
        enemy.gameObject.AddComponent<Combat>();
        MapCoord beside = MapCoord.Invalid;
        // Keeps the last open cell in the 3x3 block around the player, so the enemy stands next to
        // it.
        for (int dx = -1; dx <= 1; dx++)
            for (int dy = -1; dy <= 1; dy++)
            {
                Cell cell = player.Map.GetCell(player.Coord.X + dx, player.Coord.Y + dy);
                if (cell != null && cell.IsOpen())
                    beside = cell.Coord;
            }
        ActorSpec spec = new ActorSpec(enemy);
        spec.Rank = 1;
        // The GameObject built above serves only as the spec's template; CreateActorAtCoord
        // returns the actor placed on the map, which replaces enemy.
        enemy = player.Map.CreateActorAtCoord(spec, beside);
        enemy.Properties.SetFloat(Property.Health, 100f);
        // The host's strike plays its attack: at twice its speed, Contact comes 0.125 s in (8
        // frames) and the end at 0.25 s.
        skeleton(player);
        Skill skill = player.Combat.EquippedSkills[0];
        TurnAction action = ActionManager.Instance.NewActionSkill(player, skill, new CombatTarget(enemy), Interact.Method.Tap, ActionSkill.InitFlag.None);
        TurnAction.IID id = action.Id;
        player.CommandStack.Push(action);

        // 4 frames fall before Contact at 8, so there is no damage yet.
        Boot.Frames(4);
        Assert.Equal(100f, enemy.Properties.GetFloat(Property.Health));
        // While frozen, 30 frames pass without the animation advancing, so Contact still has not
        // come.
        player.FreezeAnimations(true);
        Boot.Frames(30);
        Assert.Equal(100f, enemy.Properties.GetFloat(Property.Health));
        player.FreezeAnimations(false);
        // 6 more frames make 10 unfrozen, past Contact at 8: the hit lands for 5, but the action
        // lives on until the animation ends.
        Boot.Frames(6);
        Assert.Equal(95f, enemy.Properties.GetFloat(Property.Health));
        Assert.NotNull(ActionManager.Instance.GetAction(id));
        // 8 more make 18, past the end at 0.25 s (15 frames), so the action is gone and no second
        // hit came.
        Boot.Frames(8);
        Assert.Null(ActionManager.Instance.GetAction(id));
        Assert.Equal(95f, enemy.Properties.GetFloat(Property.Health));
    }

    [Fact]
    public void ALoopRaisesItsEventEachPassKeepsRunningWhenPlayedAgainAndEndsWhenReplaced()
    {
        Player player = Boot.Gauntlet(out s_prefabs);
        // The loop runs at normal speed, 0.25 s long with Contact at 0.1 s; the end is scaled to
        // twice speed, so its 0.1 s passes in 0.05 s, with Contact at its start.
        skeleton(player, animation(Anim.Id.Magic_Loop_01_Loop, 0.25f, 0.1f), animation(Anim.Id.Magic_Loop_01_End, 0.1f, 0f));
        Listener listener = new Listener();
        player.RegisterAnimationListener(listener);

        // PlayAnimation returns the id it started.
        Assert.Equal(Anim.Id.Magic_Loop_01_Loop, player.PlayAnimation(Anim.Id.Magic_Loop_01_Loop));
        Boot.Frames(20);
        Assert.Equal(Anim.Id.Magic_Loop_01_Loop, player.PlayAnimation(Anim.Id.Magic_Loop_01_Loop));
        // By 30 frames (0.5 s) the loop's Contact has fired at 0.1 s and at 0.35 s on the second
        // pass: two in all.
        Boot.Frames(10);
        Assert.Equal(new[] { "Magic_Loop_01_Loop Contact", "Magic_Loop_01_Loop Contact" }, listener.Heard);

        player.PlayAnimation(Anim.Id.Magic_Loop_01_End);
        Boot.Frames(4);
        // GetRange skips the two loop Contacts: replacing the loop raises its End and Complete
        // first, then all of the end animation's events, inside 4 frames.
        Assert.Equal(new[] { "Magic_Loop_01_Loop End", "Magic_Loop_01_Loop Complete", "Magic_Loop_01_End Contact", "Magic_Loop_01_End End", "Magic_Loop_01_End Complete" }, listener.Heard.GetRange(2, 5));
        // A skeleton without the animation plays nothing.
        Spine.SkeletonData data = player.GetComponentInChildren<SkeletonAnimationEx>().skeletonDataAsset.SkeletonData;
        data.Animations.Remove(data.FindAnimation("Idle_01"));
        // Anim.Id.Invalid is how the caller learns that nothing was played.
        Assert.Equal(Anim.Id.Invalid, player.PlayAnimation(Anim.Id.Idle_01));
    }
}
