/*
 * Builds the multiplayer level picker. Awake creates 50 entry objects once. Start, or any later
 * call to BuildLevelList, places them as levels 1 to 50 inside this object's RectTransform and
 * links each one to the lobby.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

namespace MenuMultiplayer
{
    public class LevelList : MonoBehaviour {
			public GameObject EntryPrefab;
			public LobbyController Lobby;

		int num_levels = 50;
		float distance = 150;
		private RectTransform List;
		private List<GameObject> LevelEntries = new List<GameObject>();

		void Awake ()
		{
			List = GetComponent<RectTransform>();

			for (int level = 0; level < num_levels; level++)
			{
				GameObject LevelEntry = Instantiate(EntryPrefab) as GameObject;
				LevelEntries.Add(LevelEntry);
			}
		}

		void Start ()
		{
			BuildLevelList();
		}

		void Update ()
		{

		}

		public void BuildLevelList()
		{
			for (int i = 0; i < num_levels; i++)
			{
				// Level numbers start at one: index 0 becomes level 1 at y = -55, and index 49
				// becomes level 50 at y = -7405.
				LevelEntries[i].GetComponent<LevelEntry>().SetupEntry(i+1, List.transform, -distance*i-55, Lobby);
			}
			List.sizeDelta = new Vector2(100f, distance*(num_levels-1)-55);

		}
    }
}
