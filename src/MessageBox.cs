using UnityEngine;

/// <summary>
/// A box showing a text with a Yes button, and a No button for the YesNo style. Each Show makes a
/// box of its own from the Director's prefab; it takes all input until a button or the Close
/// command shuts it.
/// </summary>
public class MessageBox : MonoBehaviour, IInputListener
{
    public enum Style
    {
        Yes,
        YesNo,
    }

    public delegate void MessageBoxCallback(object callbackData);

    public class Settings
    {
        public string Text;
        public Style Style;
        /// <summary>
        /// Scales the prefab's character size.
        /// </summary>
        public float SizeText = 1f;
        /// <summary>
        /// Replaces the prefab's wrap width when above 0.
        /// </summary>
        public float MaxTextWidthOverride;
        public MessageBoxCallback YesCallback;
        /// <summary>
        /// Button labels; null keeps the prefab's.
        /// </summary>
        public LocalizedText YesText;
        public LocalizedText NoText;
    }

    public SpriteTextEx Text;
    public UIButtonEx ButtonYes;
    public UIButtonEx ButtonNo;

    private MessageBoxCallback m_yesCallback;

    public static void Show(Settings settings)
    {
        Director director = Director.Instance;
        MessageBox box = Instantiate(director.MessageBoxPrefab, director.transform);
        box.Text.Text = settings.Text;
        box.Text.SetCharacterSize(box.Text.characterSize * settings.SizeText);
        if (settings.MaxTextWidthOverride > 0f)
        {
            box.Text.maxWidth = settings.MaxTextWidthOverride;
        }
        if (settings.YesText != null)
        {
            box.ButtonYes.Text = settings.YesText.Translate();
        }
        if (settings.NoText != null)
        {
            box.ButtonNo.Text = settings.NoText.Translate();
        }
        box.ButtonNo.gameObject.SetActive(settings.Style == Style.YesNo);
        box.m_yesCallback = settings.YesCallback;
        InputManager.Instance.PushListener(box);
        Debug.Log(settings.Text);
    }

    /// <summary>
    /// Invoked by the Yes button: the box shuts, then the callback runs.
    /// </summary>
    public void OnYes()
    {
        close();
        if (m_yesCallback != null)
        {
            m_yesCallback(null);
        }
    }

    /// <summary>
    /// Invoked by the No button.
    /// </summary>
    public void OnNo()
    {
        close();
    }

    private void close()
    {
        InputManager.Instance.PopListener(this);
        Destroy(gameObject);
    }

    public InputEvent.EventResult ProcessInputEvent(InputEvent inputEvent)
    {
        if (inputEvent.Action == InputEvent.EventAction.Command && inputEvent.Data[0].CommandId == Command.Id.Close)
        {
            OnNo();
        }
        return InputEvent.EventResult.Consumed;
    }
}
