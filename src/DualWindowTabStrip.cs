using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The DualWindowUI's tabs, one for each page that can be pressed to.
/// </summary>
public class DualWindowTabStrip : MonoBehaviour
{
    public delegate void TabCallback();

    public List<UITab> Tabs = new List<UITab>();

    /// <summary>
    /// The first tab for the page, or null.
    /// </summary>
    public UITab GetTab(DualWindowUI.PageId pageId)
    {
        foreach (UITab tab in Tabs)
        {
            if (tab.PageId == pageId)
            {
                return tab;
            }
        }
        return null;
    }
}
