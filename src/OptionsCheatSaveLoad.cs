/*
 * Debug panel that lists save files in a draggable panel and handles save and load requests from
 * its items. The fixed page shows quest_1..quest_35, looked up under StreamingAssets. The custom
 * page shows 50 slots, saveslot_1..saveslot_50, under the persistent data path. InitPage sets
 * m_isCustom, and LoadSlot uses it to pick the folder, so loads follow the page last shown.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class OptionsCheatSaveLoad : MonoBehaviour
{
	private void Awake()
	{
		for (int i = 1; i <= 35; i++)
		{
			this.m_savefiles.Add("quest_" + i);
		}
		// The events are static, so OnDestroy removes these handlers; otherwise the events would
		// keep calling a destroyed panel.
		OptionsCheatsItem.OnSave += this.SaveSlot;
		OptionsCheatsItem.OnLoad += this.LoadSlot;
	}

	private void OnDestroy()
	{
		OptionsCheatsItem.OnSave -= this.SaveSlot;
		OptionsCheatsItem.OnLoad -= this.LoadSlot;
	}

	private void OnEnable()
	{
		this.InitPage(false);
	}

	private void InitPage(bool isCustom)
	{
		// Destroys the previous page's items first, so switching pages does not stack rows.
		foreach (UIDragPanelContents uidragPanelContents in this.m_panelItems)
		{
			UnityEngine.Object.Destroy(uidragPanelContents.gameObject);
		}
		this.m_panelItems.Clear();
		this.m_isCustom = isCustom;
		float num = 200f;
		int num2 = (!isCustom) ? this.m_savefiles.Count : 50;
		for (int i = 0; i < num2; i++)
		{
			GameObject gameObject = UnityEngine.Object.Instantiate(this.m_draggableItemPrefab) as GameObject;
			gameObject.transform.parent = this.m_draggablePanel.transform;
			gameObject.transform.localPosition = new Vector3(0f, num, -1f);
			gameObject.transform.localScale = new Vector3(1f, 1f, 1f);
			// Rows start at y = 200 and step down by 90: 200, 110, 20, -70, and so on.
			num -= 90f;
			string text = "saveslot_" + (i + 1);
			string path = text + ".dat";
			if (isCustom)
			{
				path = Application.persistentDataPath + "/" + path;
			}
			else
			{
				text = ((i >= this.m_savefiles.Count) ? "nofile" : this.m_savefiles[i]);
				path = text + ".dat";
				path = Application.dataPath + "/StreamingAssets/" + path;
			}
			bool flag = File.Exists(path);
			OptionsCheatsItem component = gameObject.GetComponent<OptionsCheatsItem>();
			// A name whose file is absent is shown as <empty>.
			component.Setup((!flag) ? "<empty>" : text, i, isCustom);
			UIDragPanelContents component2 = gameObject.GetComponent<UIDragPanelContents>();
			component2.draggablePanel = this.m_draggablePanel;
			this.m_panelItems.Add(component2);
		}
	}

	private string SaveSlot(int i)
	{
		string text = "saveslot_" + (i + 1);
		text = Application.persistentDataPath + "/" + text;
		MonoSingleton<App>.Instance.SavegameManager.SaveSlot(text + ".dat");
		// Slot i is zero-based: i = 0 writes saveslot_1.dat and returns saveslot_1, the name
		// without folder or extension.
		return "saveslot_" + (i + 1);
	}

	private void LoadSlot(string filename)
	{
		if (this.m_isCustom)
		{
			filename += ".dat";
			filename = Application.persistentDataPath + "/" + filename;
		}
		else
		{
			filename = Application.streamingAssetsPath + "/" + filename + ".dat";
		}
		if (File.Exists(filename))
		{
			MonoSingleton<App>.Instance.LoadSaveslot(filename);
		}
	}

	private void CustomSaves()
	{
		this.InitPage(true);
	}

	private void Savefiles()
	{
		this.InitPage(false);
	}

	private const string fname = "saveslot_";

	[SerializeField]
	private UIDraggablePanel m_draggablePanel;

	[SerializeField]
	private GameObject m_draggableItemPrefab;

	private List<UIDragPanelContents> m_panelItems = new List<UIDragPanelContents>();

	private List<string> m_savefiles = new List<string>();

	private bool m_isCustom;
}
