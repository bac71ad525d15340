/*
 * Drives the character page of a two-window UI, showing an actor's equipment grids, experience,
 * stats and a paper-doll camera view of the actor. The page registers itself with DualWindowUI
 * when created. ShowPanel binds the equipment grids to the subject's inventories and then
 * activates or deactivates the panel and its sub-panels. Activation takes a reference on the
 * paper-doll camera, moves an Agent's avatar onto the paper-doll render layer and parents the
 * camera to the subject; deactivation reverses those steps using the layer saved in
 * m_savedAvatarLayer. OnViewing queues tutorial hints that point at parts of the panel, some only
 * when the player has points to spend.
 */
using System;
using UnityEngine;
using AssemblyCSharp;

public class AvatarUI : DualWindowPanel, IPrefabSystem
{
    public InventoryGrid GridHead;
    public InventoryGrid GridNeck;
    public InventoryGrid GridHandWeapon;
    public InventoryGrid GridHandArmor;
    public InventoryGrid GridBody;
    public InventoryGrid GridFeet;
    public InventoryGrid GridFinger;
    public ExperienceUI ExperienceUI;
    public StatsUI StatsUI;
    public Transform AvatarTexturePlane;

    /// <summary>
    /// Holds the avatar layer returned when the most recent activation moved it to the paper-doll
    /// layer, and is passed back on deactivation; a second activation before a deactivation
    /// overwrites it.
    /// </summary>
    private int m_savedAvatarLayer;

    public static DualWindowUI.PageId UIPageId = DualWindowUI.PageId.AvatarUI;

    /// <summary>
    /// Resolved through GameLogicUI on every access, so it returns whatever panel GameLogicUI
    /// currently holds.
    /// </summary>
    public static AvatarUI Instance { get { return GameLogicUI.Instance.AvatarUI; } }

    #region IPrefabSystem implementation
    public virtual void OnSystemCreated()
    {
        // Each inspector-assigned reference is validated before the page is registered.
        Validate.Reference(this, GridHead);
        Validate.Reference(this, GridNeck);
        Validate.Reference(this, GridHandWeapon);
        Validate.Reference(this, GridHandArmor);
        Validate.Reference(this, GridBody);
        Validate.Reference(this, GridFeet);
        Validate.Reference(this, GridFinger);
        Validate.Reference(this, ExperienceUI);
        Validate.Reference(this, StatsUI);
        Validate.Reference(this, AvatarTexturePlane);

        // Registers this panel as the page for UIPageId so DualWindowUI can show it.
        DualWindowUI.Instance.AddPage(UIPageId, this, DualWindowUI.PanelOffsetScroll);
    }
    #endregion

    #region DualWindowPanel Overrides
    public override void OnViewing()
    {
        base.OnViewing();

        // Each hint is queued only until its tutorial is completed. Its screen position comes from
        // projecting the world position of a panel element through the UI camera, so the message
        // appears beside that element.
        if (!Tutorial.Instance.HasCompleted(Tutorial.Id.Avatar))
        {
            Tutorial.Instance.QueueMessage(
                Tutorial.Id.Avatar,
                new TutorialMessage.MessageSettings
                {
                    ScreenPosition = CameraManager.Instance.UICamera.WorldToScreenPoint(AvatarTexturePlane.position),
                    Text = Tutorial.Instance.MessageAvatar
                },
                TutorialTask.Flag.None
            );
        }

        if (!Tutorial.Instance.HasCompleted(Tutorial.Id.AvatarStats))
        {
            Tutorial.Instance.QueueMessage(
                Tutorial.Id.AvatarStats,
                new TutorialMessage.MessageSettings
                {
                    ScreenPosition = CameraManager.Instance.UICamera.WorldToScreenPoint(StatsUI.CombatStrip.AttackImage.transform.position),
                    Text = Tutorial.Instance.MessageAvatarStats
                },
                TutorialTask.Flag.None
            );
        }

        Player player = Player.GetPlayer(Player.Index.One);
        // The attribute hint needs player one to exist and to have at least one unspent attribute
        // point; with 0 points nothing is queued.
        if (!Tutorial.Instance.HasCompleted(Tutorial.Id.Attributes) && player != null)
        {
            int points = player.Properties.GetInt(Property.AttributePointsAvailable);
            if (points > 0)
            {
                Tutorial.Instance.QueueMessage(
                    Tutorial.Id.Attributes,
                    new TutorialMessage.MessageSettings
                    {
                        ScreenPosition = CameraManager.Instance.UICamera.WorldToScreenPoint(StatsUI.AttributeSummaryUI.transform.position),
                        Text = Tutorial.Instance.MessageAttributes
                    },
                    TutorialTask.Flag.None
                );
            }
        }

        // The spell-point hint also requires the spell points widget to be active.
        if (!Tutorial.Instance.HasCompleted(Tutorial.Id.SpellPoints) && StatsUI.SpellPointsUI.gameObject.activeSelf && player != null)
        {
            int points = player.Properties.GetInt(Property.SpellPointsAvailable);
            if (points > 0)
            {
                // The message depends on the game mode. Story mode uses its text only after the
                // spell tree tutorial is completed, and gauntlet mode always uses its text. In any
                // other case text stays null and no hint is queued.
                LocalizedText text = null;
                if (GameSettings.Instance.IsStory)
                {
                    if (Tutorial.Instance.HasCompleted(Tutorial.Id.SpellTree))
                    {
                        text = Tutorial.Instance.MessageSpellPointsStoryMode;
                    }
                }
                else if (GameSettings.Instance.IsGauntlet)
                {
                    text = Tutorial.Instance.MessageSpellPointsGauntletMode;
                }
                if (text != null)
                {
                    Tutorial.Instance.QueueMessage(
                        Tutorial.Id.SpellPoints,
                        new TutorialMessage.MessageSettings
                        {
                            ScreenPosition = CameraManager.Instance.UICamera.WorldToScreenPoint(StatsUI.SpellPointsUI.transform.position),
                            Text = text
                        },
                        TutorialTask.Flag.None
                    );
                }
            }
        }
    }

    public override void ShowPanel(Actor subject, object param, bool show)
    {
        // On show the grids are bound before activation, and on hide they are unbound before the
        // panel is deactivated.
        bindToSubject(subject, show);
        activate(subject, show);
    }
    #endregion

    #region Private
    /// <summary>
    /// Initializing makes enableAvatar skip the camera's AddRef/ReleaseRef while still applying the
    /// subject changes.
    /// </summary>
    [Flags]
    private enum Flag
    {
        None = 0x0,
        Initializing = 0x1,
    }

    private void bindToSubject(Actor subject, bool bind)
    {
        if (bind)
        {
            // When the subject is null or has no inventories, an error is logged and the grids are
            // left as they were. ShowPanel still calls activate afterwards.
            if (subject == null)
            {
                Debug.LogError("No player for bind to inventory ui " + this);
                return;
            }

            if (subject.Inventories == null)
            {
                Debug.LogError("Player has no inventory to bind to ui. PLAYER=" + subject);
                return;
            }

            GridNeck.Bind(subject.Inventories.GetInventoryById(Inventory.Id.Neck));
            GridHandArmor.Bind(subject.Inventories.GetInventoryById(Inventory.Id.HandArmor));
            GridHead.Bind(subject.Inventories.GetInventoryById(Inventory.Id.Head));
            GridBody.Bind(subject.Inventories.GetInventoryById(Inventory.Id.Body));
            GridFeet.Bind(subject.Inventories.GetInventoryById(Inventory.Id.Feet));
            GridFinger.Bind(subject.Inventories.GetInventoryById(Inventory.Id.Finger));

            // The weapon grid is hidden when the subject has no HandWeapon inventory. The other
            // six grids are bound with whatever the lookup returns.
            Inventory weaponInventory = subject.Inventories.GetInventoryById(Inventory.Id.HandWeapon);
            GridHandWeapon.gameObject.SetActive(weaponInventory != null);
            if (weaponInventory != null)
            {
                GridHandWeapon.Bind(weaponInventory);
            }
        }
        else
        {
            // Unbinding covers all seven grids, including the weapon grid even if it was hidden.
            GridNeck.Unbind();
            GridHandWeapon.Unbind();
            GridHandArmor.Unbind();
            GridHead.Unbind();
            GridBody.Unbind();
            GridFeet.Unbind();
            GridFinger.Unbind();
        }
    }

    private void onHidden()
    {
        // With a null subject, only the camera reference is released and the sub-panels are
        // cleared. The subject's lighting and layer are left untouched because enableAvatar skips
        // that branch.
        activate(null, false);
    }
    
    private void activate(Actor subject, bool active, Flag flags = Flag.None)
    {
        Show(active);

        gameObject.SetActive(active);

        enableAvatar(subject, active, flags);

        // The attribute summary pulses when at least one point is unspent. For example, 2 points
        // turns the pulse on and 0 turns it off. Any other case clears both sub-panel subjects and
        // stops the pulse.
        if (active && subject != null)
        {
            ExperienceUI.SetSubject(subject);
            StatsUI.SetSubject(subject);

            int attributePoints = subject.Properties.GetInt(Property.AttributePointsAvailable);
            bool showAttribPointsPulse = (attributePoints > 0);
            StatsUI.AttributeSummaryUI.Pulse(showAttribPointsPulse);
        }
        else
        {
            ExperienceUI.SetSubject(null);
            StatsUI.SetSubject(null);
            StatsUI.AttributeSummaryUI.Pulse(false);
        }
    }

    private void enableAvatar(Actor subject, bool active, Flag flags)
    {
        Camera avatarCamera = CameraManager.Instance.PaperDollCamera;
        // The paper-doll camera is reference counted. Each activation adds one reference and each
        // deactivation releases one, unless Initializing is set.
        if ((flags & Flag.Initializing) == 0)
        {
            if (active)
            {
                avatarCamera.AddRef();
            }
            else
            {
                avatarCamera.ReleaseRef();
            }
        }

        if (subject != null)
        {
            // Only an Agent has an Avatar. Other actors get the lighting and camera changes but no
            // layer switch.
            Agent agent = subject as Agent;
            Avatar avatar = (agent != null) ? agent.Avatar : null;
            if (active)
            {
                subject.EnableLighting(false);
                if (avatar != null)
                {
                    // The value SwitchToLayer returns is kept and later passed back to it to
                    // restore the avatar.
                    m_savedAvatarLayer = avatar.gameObject.SwitchToLayer(Render.Layer.PaperDoll, true);
                }
                // The camera is parented to the subject at local offset (0, 1, -100): 1 unit up
                // and 100 units back along the subject's local z. The subject is then turned east.
                avatarCamera.transform.parent = subject.Trans;
                avatarCamera.transform.localPosition = new Vector3(0, 1, -100);
                subject.ChangeOrientation(Map.Direction.East);
            }
            else
            {
                subject.EnableLighting(true);
                if (avatar != null)
                {
                    avatar.gameObject.SwitchToLayer(m_savedAvatarLayer, true);
                }
            }
        }
    }
    #endregion
}
