/*
 * Info panel for a buildable actor, registered as a page of the dual-window UI. ShowPanel checks
 * that the subject has a Buildable, then fills in the name, details text, experience, goods
 * inventory and a cached portrait. It then calls configureDetails to rebuild the property tooltip,
 * production countdown and upgrade control; hiding undoes these bindings and clears the subject.
 * OnUpgrade asks the buildable to upgrade for player one; on success it rebuilds the details with
 * upgrade effects on the upgrade text and on each tooltip line. Portraits are instantiated once
 * per parent prefab and reused.
 */
using System.Collections.Generic;
using AssemblyCSharp;
using UnityEngine;

/// <summary>
/// UI that provides information about a buildable (non-creature owned actor) and provides some functionality for
/// the actor itself to control the configuration of UI elements.  For example, a tower/turret can use this UI,
/// but a fire elemental cannot.  The UI allows you to upgrade the tier of the buildable, view the buildable's production
/// cycle (if it is a production building) and maintenance items.
/// </summary>
public class BuildableUI : DualWindowPanel, IPrefabSystem
{
    /// <summary>
    /// Page id that Instance always looks up, even when a subclass overrides getBuildablePageId to
    /// register under another id.
    /// </summary>
    public static DualWindowUI.PageId UIPageId = DualWindowUI.PageId.BuildableUI;

    public SpriteTextEx ActorName;
    public SpriteTextEx BuildableDetails;
    public InventoryGrid GridGoods;
    public ExperienceUI ExperienceUI;
    public UpgradeControl UpgradeControl;
    public Transform PortraitLocation;
    public Transform PropertiesLocation;
    public SpriteTextTimer ProductionTimer;

    /// <summary>
    /// Portrait instances keyed by the subject's parent prefab; findOrCreatePortrait creates them
    /// lazily, and they are kept after the panel hides.
    /// </summary>
    private Dictionary<Actor, PackedSpriteEx> m_portraitsByActorPrefab;
    private PackedSpriteEx m_currentPortrait;
    private Actor m_subject;
    /// <summary>
    /// Tooltip holding the rank and detail property lines; every configureDetails call rebuilds it
    /// from scratch.
    /// </summary>
    private Tooltip m_propertyTooltip;

    public Actor Subject { get { return m_subject; } }

    public static BuildableUI Instance
    {
        get
        {
            // Null when no page is registered for UIPageId or when the page's window is not a
            // BuildableUI.
            DualWindowUI.DockPage page = DualWindowUI.Instance.GetPageById(UIPageId);
            if (page != null)
            {
                return page.Window as BuildableUI;
            }

            return null;
        }
    }

    /// <summary>
    /// Overridable so derived panels can register with DualWindowUI under their own page id.
    /// </summary>
    public virtual DualWindowUI.PageId getBuildablePageId()
    {
        return UIPageId;
    }

    public virtual void OnSystemCreated()
    {
        Validate.Reference(this, ActorName);

        // Registration is skipped when no DualWindowUI exists, in which case Instance finds no
        // page.
        if (DualWindowUI.Instance != null)
        {
            DualWindowUI.Instance.AddPage(getBuildablePageId(), this, DualWindowUI.PanelOffsetScroll);
        }

        if(ProductionTimer != null)
        {
            // The timer takes the tooltip time colour and starts empty until a factory with active
            // production sets a countdown.
            ProductionTimer.SetColor(TooltipManager.Instance.ColorTimeValue);
            ProductionTimer.Clear();
        }
    }

    public override void OnViewing()
    {
        base.OnViewing();
    }

    public override void ShowPanel(Actor subject, object param, bool show)
    {
        // The base class runs first for both show and hide; the checks below return after it
        // without activating this panel.
        base.ShowPanel(subject, param, show);

        if (show)
        {
            if (subject == null)
            {
                Debug.LogError("Subject is required to show the buildable UI panel " + this);
                return;
            }

            Buildable buildable = subject.GetComponent<Buildable>();
            if (buildable == null)
            {
                Debug.LogError("Subject of buildable ui is not a buildable " + subject);
                return;
            }

            m_subject = subject;

            // Setup the name
            if (subject.DisplayName != null)
            {
                ActorName.Text = subject.DisplayName.Translate();
                ActorName.gameObject.SetActive(true);
            }
            else
            {
                ActorName.gameObject.SetActive(false);
            }

            // Details
            if (BuildableDetails != null)
            {
                if (buildable.DetailsDisplayText != null)
                {
                    BuildableDetails.Text = buildable.DetailsDisplayText.Translate();
                    BuildableDetails.gameObject.SetActive(true);
                }
                else
                {
                    BuildableDetails.gameObject.SetActive(false);
                }
            }

            // Setup the experience
            if(ExperienceUI != null)
            {
                ExperienceUI.SetSubject(subject);
            }

            // Builds the property tooltip, timer and upgrade control without effects; effects play
            // only after a successful upgrade.
            configureDetails(buildable, false);

            // Setup the inventory rack
            if (GridGoods != null)
            {
                // Only the Goods inventory is shown; a subject with no inventories, or without
                // that one, hides the grid.
                Inventory buildableInv = null;
                if(subject.Inventories != null)
                {
                    buildableInv = subject.Inventories.GetInventoryById(Inventory.Id.Goods);
                }

                if (buildableInv != null)
                {
                    GridGoods.gameObject.SetActive(true);
                    GridGoods.Bind(buildableInv);
                }
                else
                {
                    GridGoods.gameObject.SetActive(false);
                }
            }
                       
            // The same portrait object is re-enabled whenever another actor of the same prefab is
            // shown.
            m_currentPortrait = findOrCreatePortrait(buildable);
            if(m_currentPortrait != null)
            {
                // The portrait is moved onto this panel's layer so the camera that draws the panel
                // also draws it.
                m_currentPortrait.gameObject.SwitchToLayer(gameObject.layer);
                
                m_currentPortrait.Trans.parent = PortraitLocation;
                m_currentPortrait.Trans.localPosition = Vector3.zero;
                m_currentPortrait.gameObject.SetActive(true);
            }

            gameObject.SetActive(true);
        }
        else
        {
            gameObject.SetActive(false);

            if(ProductionTimer != null)
            {
                ProductionTimer.Clear();
            }

            // The portrait is only hidden, not destroyed, so it stays in the cache for the next
            // subject of that prefab.
            if(m_currentPortrait != null)
            {
                m_currentPortrait.gameObject.SetActive(false);
            }

            if(ExperienceUI != null)
            {
                ExperienceUI.SetSubject(null);
            }

            if(GridGoods != null)
            {
                GridGoods.Unbind();
            }

            m_subject = null;
        }
    }

    private PackedSpriteEx findOrCreatePortrait(Buildable buildable)
    {
        // Returns null, and no portrait is shown, when the buildable has no Actor or no
        // UIPortraitPrefab.
        Actor actor = buildable.GetComponent<Actor>();
        if (actor == null)
        {
            return null;
        }

        if (buildable.UIPortraitPrefab == null)
        {
            return null;
        }

        if (m_portraitsByActorPrefab == null)
        {
            m_portraitsByActorPrefab = new Dictionary<Actor, PackedSpriteEx>();
        }

        PackedSpriteEx portrait = null;

        // Keying by parent prefab means all instances of one prefab share a single portrait,
        // instantiated from the UIPortraitPrefab of whichever instance is shown first.
        Actor parentActor = actor.ParentPrefab;
        if (m_portraitsByActorPrefab.TryGetValue(parentActor, out portrait))
        {
            return portrait;
        }

        portrait = Instantiate(buildable.UIPortraitPrefab);
        m_portraitsByActorPrefab.Add(parentActor, portrait);

        return portrait;
    }

    /* Button click handler */
    public virtual void OnUpgrade()
    {
        if (m_subject != null)
        {
            Buildable buildable = m_subject.GetComponent<Buildable>();
            if (buildable == null)
            {
                Debug.LogError(string.Format("Subject {0} has no buildable component", m_subject));
                return;
            }

            // Upgrades are always made on behalf of player one.
            Player localPlayer = Player.GetPlayer(Player.Index.One);

            // Details are rebuilt with effects only when Upgrade reports success; a failed upgrade
            // leaves the panel unchanged.
            if (buildable.Upgrade(localPlayer))
            {
                configureDetails(buildable, true);
            }
        }
    }

    protected void playUpgradeEffect(Transform parent, Vector3 localPosition)
    {
        // Spawns the upgrade particles for one second at localPosition under parent, on this
        // panel's layer and in the prefab's own colour.
        PackedSpriteEx upgradeParticlesPrefab = EffectManager.Instance.UpgradeEffectPrefab;
        System.TimeSpan duration = System.TimeSpan.FromSeconds(1);
        EffectManager.Instance.CreateOneShotSprite(upgradeParticlesPrefab, parent,
            localPosition, duration, gameObject.layer, upgradeParticlesPrefab.Color);
    }

    private void addDetailTooltip(PropertyCollection properties, PropertyDefinition propertyDef)
    {
        // Each invalid input logs an error and adds no line.
        if (properties == null)
        {
            Debug.LogError("Invalid property collection for detail tooltip");
            return;
        }

        if (propertyDef == null)
        {
            Debug.LogError("Invalid property def for detail tooltip");
            return;
        }

        if (propertyDef.Tooltip == null)
        {
            Debug.LogError("Tried to add detail tooltip for property def with no tooltip logic " + propertyDef);
            return;
        }

        // The tooltip is created lazily with the first valid line, with half-size text and no
        // background, so a buildable without detail properties gets none.
        if (m_propertyTooltip == null)
        {
            Tooltip.Settings tooltipSettings = new Tooltip.Settings();
            tooltipSettings.TextSize = 0.5f;
            tooltipSettings.HiddenBackground = true;
            m_propertyTooltip = TooltipManager.Instance.CreateTooltip(tooltipSettings);
        }

        int indent = 0;
        // The definition's tooltip logic appends its line to the shared tooltip at indent 0,
        // reading values from the given collection.
        propertyDef.Tooltip.AddTooltip(indent, propertyDef, PropertyParam.Default,
            PropertyParam.Default, properties, m_propertyTooltip, null, null);
    }

    protected virtual void configureDetails(Buildable buildable, bool playEffects)
    {
        // Destroying the previous tooltip first keeps lines from an earlier subject or tier from
        // staying in the new one.
        if(m_propertyTooltip != null)
        {
            m_propertyTooltip.DestroyTooltip();
            m_propertyTooltip = null;
        }

        // Rank is added only when the buildable lists detail properties; it reads the actor's own
        // properties, while the detail lines read the buildable's effect properties.
        if (buildable.DetailProperties != null && buildable.DetailProperties.Count > 0)
        {
            Actor actor = buildable.Actor;
            PropertyDefinition rankDef = PropertyDefinitionManager.Instance.GetDefinition(Property.Rank);
            addDetailTooltip(actor.Properties, rankDef);

            if (buildable.DetailProperties != null && buildable.DetailProperties.Count > 0)
            {
                PropertyCollection properties = buildable.GetEffectProperties();
                foreach (PropertyDefinition def in buildable.DetailProperties)
                {
                    addDetailTooltip(properties, def);
                }
            }
        }

        // The tooltip is anchored at PropertiesLocation and sized left-aligned after all lines are
        // added, so the layout covers every line.
        if(m_propertyTooltip != null)
        {
            m_propertyTooltip.transform.parent = PropertiesLocation;
            m_propertyTooltip.transform.localPosition = Vector3.zero;
            m_propertyTooltip.Size(Tooltip.Alignment.Left);
            m_propertyTooltip.Show(false);
        }

        Factory factory = buildable as Factory;
        // Only a factory with active production restarts the countdown; otherwise the timer is
        // left as it is.
        if (factory != null)
        {
            if (factory.IsProductionActive && ProductionTimer != null)
            {
                ProductionTimer.Countdown(factory.NextProductionDelay);
            }
        }

        if(UpgradeControl != null)
        {
            UpgradeControl.Configure(buildable);
        }

        // Upgrade effects play on the upgrade control's main text and at each tooltip line.
        if(playEffects)
        {
            EffectManager effectManager = EffectManager.Instance;
            if(effectManager != null)
            {
                if (UpgradeControl != null)
                {
                    effectManager.PlayUpgradeEffect(UpgradeControl.TextPrimary, 
                        SpriteTextEx.TextAlignment.Center, true);
                }

                if (m_propertyTooltip != null)
                {
                    int lines = m_propertyTooltip.NumLines;
                    for(int i = 0; i < lines; i++)
                    {
                        TooltipLine line = m_propertyTooltip.GetLine(i);
                        if(line != null)
                        {
                            Bounds bounds = line.GetLocalBounds();
                            // The effect sits at the right end of the line: bounds 4 wide and 1
                            // high give an offset of (4, -0.5, 0).
                            float xOffset = bounds.size.x;
                            float yOffset = -bounds.extents.y; // Offset by the top of the text (text is vertically aligned middle, so get the positive extent, but we want the negative y going down so negate it)
                            float zOffset = 0f;

                            effectManager.PlayUpgradeEffect(line.transform,
                                new Vector3(xOffset, yOffset, zOffset), false);
                        }
                    }
                }
            }
        }        
    }
}
