/*
 * Picks prefabs at random from a caller's candidate list, favouring the ones used least recently,
 * and records each pick so later calls move away from it. SelectPrefabs turns the stored histories
 * into weights, feeds the available candidates to a Picker, and records each choice through
 * onPicked, which subclasses can extend. ManualPick records a choice made outside the selector.
 * Histories persist through Transfer, while their weights are rebuilt on every selection.
 */
using System;
using System.Collections.Generic;
using AssemblyCSharp;
using UnityEngine;
using Random = System.Random;

public class HistoricalSelector<PrefabType> : ArchiveComponent, IPrefabSystem where PrefabType : ArchivePrefabComponent
{
	/// <summary>
	/// Holds one record for each prefab key ever picked; SelectPrefabs re-sorts it on every call,
	/// so its order is not stable.
	/// </summary>
	private List<History> m_histories = new List<History>(32);

	public virtual void OnSystemCreated() { }

	/// <summary>
	/// Searches linearly by PrefabKey; a null prefab or an unseen key gives null.
	/// </summary>
	private History findHistory(PrefabType prefab)
	{
		if (prefab == null)
			return null;

		for (int index = 0; index < m_histories.Count; index++)
		{
			History history = m_histories[index];
			if (history.PrefabKey == prefab.PrefabKey)
				return history;
		}
		return null;
	}

	public PrefabType SelectPrefab(Random rand, List<PrefabType> prefabChoices)
	{
		// The pooled list is returned with Free once its first entry has been read; null comes
		// back when nothing could be chosen.
		PooledList<PrefabType> results = QuestManager.Instance.ListPool.New<PrefabType>();
		SelectPrefabs(results, rand, prefabChoices, 1);
		PrefabType prefab = null;
		if (results.Count > 0)
			prefab = results[0];
		results.Free();
		return prefab;
	}

	public void SelectPrefabs(List<PrefabType> results, Random rand, List<PrefabType> prefabs, int numToSelect)
	{
		if (prefabs == null || prefabs.Count == 0 || results == null)
			return;

		// Sorting newest first lets the tiers below be numbered from the most recent use
		// backwards.
		m_histories.Sort(History.SorterByLastUsed.Instance);
		int runningBase = 0;
		int timeIndex = 0;
		DateTime runningLastUsed = DateTime.MinValue;
		for (int index = 0; index < m_histories.Count; index++)
		{
			History history = m_histories[index];
			// Entries that share a LastUsed share a tier, and each new tier adds the square of its
			// index. With three distinct times, the weights run 1, 5, 14 from newest to oldest.
			if (history.LastUsed != runningLastUsed)
			{
				runningLastUsed = history.LastUsed;
				++timeIndex;
				runningBase += timeIndex * timeIndex;
			}
			history.Weight = runningBase;
		}

		// Prefabs never picked sit ten tiers past the oldest. In the three-time example that is 14
		// + 13*13 = 183, so they far outweigh recent picks.
		timeIndex += 10;
		int weightForUnused = runningBase + timeIndex * timeIndex;

		Picker<PrefabType> picker = PickerManager.Instance.NewPicker<PrefabType>(rand, null, true);
		for (int index = 0; index < prefabs.Count; index++)
		{
			PrefabType prefab = prefabs[index];
			// Candidates that isPrefabAvailable rejects never reach the picker; the base version
			// only rejects null.
			if (isPrefabAvailable(prefab) == false)
				continue;

			History history = findHistory(prefab);
			int weight = weightForUnused;
			if (history != null)
				weight = history.Weight;

			picker.Add(prefab, weight);
		}

		int numLeft = numToSelect;
		// Every pick in one call shares this time, so all of them land in the same tier on the
		// next call.
		var selectTime = DateTime.Now;
		// Runs numToSelect times; a failed Choose is not retried, so results can end up with fewer
		// entries than requested.
		while (numLeft-- > 0)
		{
			PrefabType prefab;
			if (picker.Choose(out prefab) == false)
				continue;

			results.Add(prefab);
			// Passes the picker along so overrides can act on it after each choice.
			onPicked(prefab, selectTime, picker);
		}

		picker.Free();
	}

	public void ManualPick(PrefabType prefab)
	{
		onPicked(prefab, DateTime.Now, null);
	}

	protected virtual bool isPrefabAvailable(PrefabType prefab)
	{
		if (prefab == null)
			return false;
		return true;
	}

	protected virtual void onPicked(PrefabType prefab, DateTime pickTime, Picker<PrefabType> picker)
	{
		updateHistory(prefab, pickTime);
	}

	private void updateHistory(PrefabType prefab, DateTime lastUsed)
	{
		History history = findHistory(prefab);
		if (history == null)
		{
			history = new History();
			history.PrefabKey = prefab.PrefabKey;
			m_histories.Add(history);
		}

		// Count rises on every pick, and LastUsed moves to the newest pick time.
		++history.Count;
		history.LastUsed = lastUsed;
	}

	public void Clear()
	{
		m_histories.Clear();
	}

	/// <summary>
	/// Writes the count first and then each record in list order. On read, the list is cleared and
	/// rebuilt from the archive; Weight is not stored.
	/// </summary>
	public override bool Transfer(Archive archive)
	{
		int numHistories = m_histories.Count;
		archive.TransferInt(ref numHistories);

		if (archive.IsRead())
		{
			m_histories.Clear();
		}

		for (int index = 0; index < numHistories; index++)
		{
			History history = archive.IsWrite() ? m_histories[index] : new History();
			if (history.Transfer(archive) == false)
			{
				Debug.LogErrorFormat("Error transferring enemy selector history {0}", history);
				return false;
			}

			if (archive.IsRead())
				m_histories.Add(history);
		}

		return true;
	}

	private class History
	{
		public string PrefabKey;
		public int Count;
		public DateTime LastUsed;
		public int Weight; // runtime-only

		public History()
		{
		}

		public bool Transfer(Archive archive)
		{
			archive.TransferPrefabKey(ref PrefabKey);
			archive.TransferInt(ref Count);
			archive.TransferDateTime(ref LastUsed);
			return true;
		}

		public class SorterByLastUsed : IComparer<History>
		{
			public SorterByLastUsed()
			{ }

			public static History.SorterByLastUsed Instance = new History.SorterByLastUsed();

			public int Compare(History a, History b)
			{
				return b.LastUsed.CompareTo(a.LastUsed); // most recent to least recent
			}
		}
	}
}
