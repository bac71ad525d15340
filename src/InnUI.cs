/*
 * Shows the player's follower roster as guests in a fixed list of GuestUI slots and lets the
 * player toggle one guest as the next recruit. ShowPanel sets the debug button's visibility and
 * refreshes the slots. refreshUI clears every slot and then fills them in roster order, marking
 * the guest whose Id matches the player's NextRecruitId. The nine OnSelectGuest handlers map to
 * slot indices 0 to 8, toggle the recruit through the player and redraw the marks. DebugReadyNow
 * makes every rostered follower ready and refreshes.
 */
using UnityEngine;
using System.Collections.Generic;

public class InnUI : BuildableUI
{
    public SpriteTextEx TextMessage;
    public SpriteTextEx TextNoGuests;
    public UIButtonEx ButtonDebugReadyNow;

    public List<GuestUI> GuestUIs;

    public static DualWindowUI.PageId UIPageId = DualWindowUI.PageId.InnUI;

    public override DualWindowUI.PageId getBuildablePageId() { return UIPageId; }

    public override void ShowPanel(Actor subject, object param, bool show)
    {
        base.ShowPanel(subject, param, show);

        AppServices app = AppServices.Instance;
        // The debug button is shown only when cheats and the debug UI are both enabled.
        ButtonDebugReadyNow.gameObject.SetActive(app.CheatsEnabled && app.DebugUIVisible);

        refreshUI(show);
    }

    private void refreshUI(bool show)
    {
        // hide the guests first
        for (int i = 0; i < GuestUIs.Count; ++i)
        {
            GuestUI guestUI = GuestUIs[i];
            if (guestUI != null)
            {
                guestUI.SetSubject(null, false);
            }
        }

        // The no-guests text is the default and is swapped for the message once any slot is
        // filled.
        TextNoGuests.gameObject.SetActive(true);
        TextMessage.gameObject.SetActive(false);

        // show the available ones
        if (show)
        {
            Player player = Player.GetPlayer(Player.Index.One);
            Inventory inventory = player.GetInventoryById(Inventory.Id.FollowerRoster);
            if (inventory != null)
            {
                int guestUIIndex = 0;
                // Non-Follower actors are skipped, and followers beyond the slot count are not
                // shown. A null slot still uses up an index: with slots [A, null, C], the second
                // follower lands on the null entry and is not displayed, and the third goes to C.
                foreach (Actor actor in inventory.EnumerateActors(Inventory.EnumerateOption.None, null))
                {
                    Follower follower = actor as Follower;
                    if (follower != null)
                    {
                        if (guestUIIndex < GuestUIs.Count)
                        {
                            GuestUI guestUI = GuestUIs[guestUIIndex++];
                            if (guestUI != null)
                            {
                                guestUI.SetSubject(follower, (player.NextRecruitId == follower.Id));
                                TextNoGuests.gameObject.SetActive(false);
                                TextMessage.gameObject.SetActive(true);
                            }
                        }
                    }
                }
            }
        }
    }

    public void OnSelectGuest1() { onSelectGuest(0); }
    public void OnSelectGuest2() { onSelectGuest(1); }
    public void OnSelectGuest3() { onSelectGuest(2); }
    public void OnSelectGuest4() { onSelectGuest(3); }
    public void OnSelectGuest5() { onSelectGuest(4); }
    public void OnSelectGuest6() { onSelectGuest(5); }
    public void OnSelectGuest7() { onSelectGuest(6); }
    public void OnSelectGuest8() { onSelectGuest(7); }
    public void OnSelectGuest9() { onSelectGuest(8); }
    /// <summary>
    /// The index comes from the handlers above and must be below GuestUIs.Count.
    /// </summary>
    private void onSelectGuest(int index)
    {
        // toggle the selection
        Player player = Player.GetPlayer(Player.Index.One);
        GuestUI guestUI = GuestUIs[index];
        if (guestUI != null)
        {
            Follower follower = guestUI.Follower;
            if (follower != null)
            {
                // Picking the current recruit clears the choice, and picking anyone else replaces
                // it. For example, with NextRecruitId 5, selecting follower 5 sets null and
                // selecting follower 7 sets 7.
                player.SetNextRecruit((follower.Id != player.NextRecruitId) ? follower : null);
            }
        }

        // update the ui
        for (int i = 0; i < GuestUIs.Count; ++i)
        {
            // Every slot is redrawn because the previously marked guest may be in a different
            // slot.
            guestUI = GuestUIs[i];
            if (guestUI != null)
            {
                guestUI.SetSubject(guestUI.Follower, (guestUI.Follower != null) && (guestUI.Follower.Id == player.NextRecruitId));
            }
        }
    }

    public void DebugReadyNow()
    {
        Player player = Player.GetPlayer(Player.Index.One);
        if (player != null)
        {
            Inventory inventory = player.GetInventoryById(Inventory.Id.FollowerRoster);
            if (inventory != null)
            {
                foreach (Actor actor in inventory.EnumerateActors(Inventory.EnumerateOption.None, null))
                {
                    Follower follower = actor as Follower;
                    if (follower != null)
                    {
                        follower.MakeReadyNow();
                    }
                }
                // Refreshes the slots so they reflect the changed followers.
                refreshUI(true);
            }
        }
    }
}
