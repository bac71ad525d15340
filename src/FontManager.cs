/*
 * Holds the large and debug font prefabs, registered when the system is created. FindGameFont
 * returns the one whose TextAsset is the given definition, or null if none match or
 * OnSystemCreated has not yet run.
 */
using System.Collections.Generic;
using AssemblyCSharp;
using UnityEngine;

public class FontManager : MonoBehaviour, IPrefabSystem
{
	public GameFont FontLargePrefab;
	public GameFont FontDebugPrefab;
	private List<GameFont> m_allFonts = new List<GameFont>();

	public static FontManager Instance
	{
		get
		{
			return Director.Instance.FontManager;
		}
	}

	public void OnSystemCreated()
	{
		m_allFonts.Add(FontLargePrefab);
		m_allFonts.Add(FontDebugPrefab);
	}

	public GameFont FindGameFont(TextAsset fontDefinition)
	{
		foreach (GameFont font in m_allFonts)
		{
			if (font.TextAsset == fontDefinition)
			{
				return font;
			}
		}
		return null;
	}
}
