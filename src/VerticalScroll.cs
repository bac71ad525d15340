using System;
using AssemblyCSharp;
using UnityEngine;

/// <summary>
/// A scroll that unrolls downward from a point on the screen into its place, then fades its
/// content in. Closing fades the content out, then rolls the paper back up to that point. From
/// Open until it has rolled up again it sits on the input stack and takes every event; the close
/// command cancels it.
/// </summary>
public class VerticalScroll : MonoBehaviour, IPrefabSystem, IInputListener, IInputController, IFadable
{
    private enum State
    {
        Closed,
        Opening,
        Open,
        Closing,
    }

    public UIButtonEx InputController;

    /// <summary>
    /// The paper, unrolled by growing its height from nothing.
    /// </summary>
    public PackedSpriteEx Background;

    /// <summary>
    /// What the paper shows: every fadable below it fades with the scroll.
    /// </summary>
    public Transform Content;
    public float RollTimeInSeconds = 0.5f;
    public float FadeTimeInSeconds = 0.25f;
    public Tween.Ease RollEase = Tween.Ease.CubicOut;

    private State m_state;
    private Vector3 m_openPosition;
    private Vector3 m_openScale;
    private Vector3 m_rolledPosition;
    private float m_alpha;

    /// <summary>
    /// The prefab is laid out open; it hides until Open.
    /// </summary>
    public virtual void OnSystemCreated()
    {
        Validate.Reference(this, Background);
        Validate.Reference(this, Content);
        m_openPosition = transform.position;
        m_openScale = Background.Trans.localScale;
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Unrolls from the screen point, as the UI camera sees it. False, doing nothing, unless the
    /// scroll is closed.
    /// </summary>
    public bool Open(Vector3 screenPosition)
    {
        if (m_state != State.Closed)
        {
            return false;
        }
        m_state = State.Opening;
        m_rolledPosition = CameraManager.Instance.UICamera.ScreenToWorldPoint(screenPosition);
        m_rolledPosition.z = m_openPosition.z;
        transform.position = m_rolledPosition;
        Background.Trans.localScale = new Vector3(m_openScale.x, 0f, m_openScale.z);
        FadableSetAlpha(0f);
        gameObject.SetActive(true);
        InputManager.Instance.PushListenterWithController(this, this);
        roll(m_openPosition, m_openScale.y, onBackgroundOpened);
        return true;
    }

    public virtual void OnOk()
    {
        OnCancel();
    }

    /// <summary>
    /// Closes the open scroll; does nothing while it is opening or closing.
    /// </summary>
    public void OnCancel()
    {
        if (m_state != State.Open)
        {
            return;
        }
        m_state = State.Closing;
        FadableManager.Instance.AlphaOut(this, fadeSettings(onScrollHidden));
    }

    /// <summary>
    /// The content has faded out: the paper rolls up.
    /// </summary>
    protected virtual void onScrollHidden(float alpha, IFadable fadable, object callbackParam)
    {
        roll(m_rolledPosition, 0f, onBackgroundClosed);
    }

    /// <summary>
    /// The paper has rolled up: the scroll hides and leaves the input stack.
    /// </summary>
    protected virtual void onBackgroundClosed(Tween tween, object param)
    {
        m_state = State.Closed;
        gameObject.SetActive(false);
        InputManager.Instance.PopListenerController(this, this);
    }

    /// <summary>
    /// Shows the first count of the difficulty marks under parent and hides the rest.
    /// </summary>
    protected void setDifficultyIcons(Transform parent, int count)
    {
        for (int i = 0; i < parent.childCount; i++)
        {
            parent.GetChild(i).gameObject.SetActive(i < count);
        }
    }

    protected virtual bool isCloseUICommand(Command.Id commandId)
    {
        return commandId == Command.Id.Close;
    }

    public IUIObject InputRestrictedToObject { get { return InputController; } }

    public InputEvent.EventResult ProcessInputEvent(InputEvent inputEvent)
    {
        if (inputEvent.Action == InputEvent.EventAction.Command && isCloseUICommand(inputEvent.Data[0].CommandId))
        {
            OnCancel();
        }
        return InputEvent.EventResult.Consumed;
    }

    public void FadableSetAlpha(float alpha)
    {
        m_alpha = alpha;
        foreach (MonoBehaviour behaviour in Content.GetComponentsInChildren<MonoBehaviour>(true))
        {
            IFadable fadable = behaviour as IFadable;
            if (fadable != null)
            {
                fadable.FadableSetAlpha(alpha);
            }
        }
    }

    public float FadableGetAlpha()
    {
        return m_alpha;
    }

    private void onBackgroundOpened(Tween tween, object param)
    {
        FadableManager.Instance.AlphaIn(this, fadeSettings(onScrollShown));
    }

    private void onScrollShown(float alpha, IFadable fadable, object callbackParam)
    {
        m_state = State.Open;
    }

    private FadableManager.FadeSettings fadeSettings(FadableManager.AlphaCallback onComplete)
    {
        FadableManager.FadeSettings settings = new FadableManager.FadeSettings();
        settings.FadeTime = TimeSpan.FromSeconds(FadeTimeInSeconds);
        settings.OnComplete = onComplete;
        return settings;
    }

    /// <summary>
    /// Moves the scroll to the position while the paper's height eases to the given scale.
    /// </summary>
    private void roll(Vector3 position, float heightScale, Tween.TweenCallback onComplete)
    {
        PositionTween.PositionSettings move = new PositionTween.PositionSettings();
        move.Transform = transform;
        move.Space = PositionTween.Space.Global;
        move.Destination = position;
        move.TweenSettings.DurationInSeconds = RollTimeInSeconds;
        move.TweenSettings.Ease = RollEase;
        move.TweenSettings.OnComplete = onComplete;
        TweenManager.Instance.StartPositionTween(move);

        ScaleTween.ScaleSettings scale = new ScaleTween.ScaleSettings();
        scale.Transform = Background.Trans;
        scale.TargetScale = new Vector3(m_openScale.x, heightScale, m_openScale.z);
        scale.TweenSettings.DurationInSeconds = RollTimeInSeconds;
        scale.TweenSettings.Ease = RollEase;
        TweenManager.Instance.StartScaleTween(scale);
    }
}
