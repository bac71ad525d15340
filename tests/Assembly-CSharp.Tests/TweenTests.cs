/*
 * Exercises the tween layer through its public entry points. Each test resets the scene, starts a
 * counter, value tween, position tween or fade, then steps a fixed number of frames with
 * Boot.Frames and checks the state partway and at the end. The midway checks only accept values
 * strictly between start and end, and the final checks expect exact end values. Completion
 * callbacks must fire once, and must not fire after a kill.
 */
using System;
using System.Collections.Generic;
using AssemblyCSharp;
using UnityEngine;
using Xunit;

public class TweenTests
{
    [Fact]
    public void CounterCountsToItsTargetOverItsTime()
    {
        Boot.Scene();
        SpriteTextCounter counter = new GameObject("Counter").AddComponent<SpriteTextCounter>();
        counter.CountTimeInSeconds = 0.25f;
        // Set jumps straight to 0, so CountTo(10) animates from a known start.
        counter.Set(0);
        counter.CountTo(10);

        // Seven frames is short of the quarter second, so the text must show a partial count from
        // 1 to 9. The eight frames after it must land exactly on 10.
        Boot.Frames(7);
        int midway = int.Parse(counter.Text);
        Assert.InRange(midway, 1, 9);
        Boot.Frames(8);
        Assert.Equal("10", counter.Text);

        // With the sign prefix on, positive values gain a "+", negatives keep their own "-", and
        // zero has no sign.
        counter.DisplaySignPrefix = true;
        counter.Set(5);
        Assert.Equal("+5", counter.Text);
        counter.Set(-5);
        Assert.Equal("-5", counter.Text);
        counter.Set(0);
        Assert.Equal("0", counter.Text);
    }

    [Fact]
    public void AKilledTweenStopsWithoutCompleting()
    {
        Boot.Scene();
        var calls = new List<string>();
        Tween.Settings settings = new Tween.Settings();
        settings.ValueStart = 0f;
        settings.ValueEnd = 1f;
        settings.DurationInSeconds = 0.5f;
        settings.OnUpdate = (tween, param) => calls.Add("update");
        settings.OnComplete = (tween, param) => calls.Add("complete");
        Tween.IID id = TweenManager.Instance.StartTween(settings);
        // Each of the three frames calls OnUpdate once.
        Boot.Frames(3);
        // Kill takes the id by ref and resets it to Invalid, so a stale handle can't reach a
        // reused tween.
        TweenManager.Instance.Kill(ref id);
        Assert.Equal(Tween.IID.Invalid, id);
        Boot.Frames(40);
        Assert.DoesNotContain("complete", calls);
        // Forty more frames add no calls, so the count stays at the three updates from before the
        // kill.
        Assert.Equal(3, calls.Count);
    }

    [Fact]
    public void APositionTweenReachesItsEndOverFramesAndCallsBackOnce()
    {
        Boot.Scene();
        Transform target = new GameObject("Target").transform;
        int completed = 0;
        PositionTween.PositionSettings settings = new PositionTween.PositionSettings();
        settings.Transform = target;
        settings.Destination = new Vector3(4f, 2f, 0f);
        settings.TweenSettings.DurationInSeconds = 0.5f;
        settings.TweenSettings.OnComplete = (tween, param) => completed++;
        Tween.IID id = TweenManager.Instance.StartPositionTween(settings);

        Boot.Frames(15);
        Assert.InRange(target.position.x, 0.1f, 3.9f);
        Boot.Frames(20);
        Assert.True(target.position == new Vector3(4f, 2f, 0f));
        Assert.Equal(1, completed);
        // Killing a tween that has already completed neither fires OnComplete again nor moves the
        // target.
        TweenManager.Instance.Kill(ref id);
        Boot.Frames(5);
        Assert.Equal(1, completed);
        Assert.True(target.position == new Vector3(4f, 2f, 0f));
    }

    [Fact]
    public void FadesRunAfterTheirDelayAndReportTheEndAlpha()
    {
        Boot.Scene();
        PackedSpriteEx sprite = new GameObject("Sprite").AddComponent<PackedSpriteEx>();
        float endAlpha = -1f;
        FadableManager.FadeSettings fade = new FadableManager.FadeSettings();
        fade.StartDelayTime = TimeSpan.FromSeconds(0.25);
        fade.FadeTime = TimeSpan.FromSeconds(0.5);
        fade.OnComplete = (alpha, fadable, param) => endAlpha = alpha;
        FadableManager.Instance.AlphaOut(sprite, fade);

        // The first 15 frames fall inside the start delay, so alpha is still fully 1.
        Boot.Frames(15);
        Assert.Equal(1f, sprite.FadableGetAlpha());
        Boot.Frames(15);
        Assert.InRange(sprite.FadableGetAlpha(), 0.01f, 0.99f);
        Boot.Frames(15);
        Assert.Equal(0f, sprite.FadableGetAlpha());
        // OnComplete receives the final alpha, which is 0 for AlphaOut.
        Assert.Equal(0f, endAlpha);
    }
}
