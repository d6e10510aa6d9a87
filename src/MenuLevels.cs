/*
 * Shows a fixed list of 50 level entries. The entry objects are created once in Awake and only
 * repositioned and relabelled on each build. BuildLevelList loads all track infos through
 * MenuTrackController, lays out every entry with its 1-based level number, sizes the scroll
 * content and hides the loading indicator.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MenuLevels : MonoBehaviour {

    public GameObject EntryPrefab;
    public RectTransform List;

    private MenuTrackController TrackController;
    public MainMenuController MainMenu;

    public GameObject Loading;

    /// <summary>
    /// Fixed count of level entries created in Awake and reused on every build.
    /// </summary>
    private int num_levels = 50;
    private float distance = 150f;

    private List<GameObject> LevelEntries = new List<GameObject>();

    void Awake()
    {
        // Instantiate all entries 
        for (int i = 0; i < num_levels; i++)
        {
            GameObject prefab = (GameObject)Instantiate(EntryPrefab);
            prefab.transform.SetParent(List.transform);
            LevelEntries.Add(prefab);
        }
        TrackController = GameObject.Find("/MainMenu/TrackController").GetComponent<MenuTrackController>();
    }
    
    void Start () {
	
	}

    void Update()
    {
    }

    // Build the level list
    public void BuildLevelList()
    {
        BuildLevelListNow();
    }

    System.Collections.IEnumerator Build()
    {
        // Waits two frames before building.
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        BuildLevelListNow();
    }

    void BuildLevelListNow()
    {

        // Read info for all tracks
        TrackController.LoadAllTrackInfos();

        for (int i = 0; i < num_levels; i++) 
        {
            SetupEntry(i);
        }

        // Content height for 50 entries is 150*49-55 = 7295.
        List.sizeDelta = new Vector2(100f, distance * (num_levels - 1) - 55f);

        Loading.SetActive(false);
    }

    void SetupEntry(int number)
    {
        // Levels are shown 1-based. Entry index 0 is level 1 at y -55, and index 49 is level 50 at
        // y -7405.
        LevelEntries[number].GetComponent<MenuLevelEntry>().SetupEntry(number + 1, List.transform, -distance * number - 55f);
    }

}
