/*
 * Holds the info for every saved track in memory and answers menu queries about it.
 * LoadAllTrackInfos rebuilds the Tracks list and per-level counts from PlayerPrefs and
 * ApplicationData, and every query here reads that list. So it must run before fetching, counting,
 * toggling favorites or asking for best values. Fetching is index-based. InitFetchLevelTracks
 * selects a level, and FetchTrack or FetchFavoriteTrack then scan the list in load order, which is
 * ascending id.
 */
using UnityEngine;
using System.Collections.Generic;

public class MenuTrackController : MonoBehaviour {

	public List<Track> Tracks;
    /// <summary>
    /// One counter per level, indexed 0 to ApplicationData.max_level inclusive, so a track's
    /// level_number must lie in that range.
    /// </summary>
    private List<Level> Levels;

	private int fetch_level;
	private int fetch_track_index;
	
	private int fetch_favorite_index;

	void Awake()
    {
		Tracks = new List<Track>(); 
        Levels = new List<Level>();
        for (int i=0; i<=ApplicationData.max_level; i++) {
			Level level = new Level();
            level.num_tracks = 0;
            Levels.Add(level);
        }
	}
	
	void Update () {
	
	}

	public void LoadAllTrackInfos()
	{
        // clear tracks
        Tracks.Clear();

        // clear levels
        for (int i = 0; i <= ApplicationData.max_level; i++)
        {
            // Counts are reset rather than the list rebuilt, because Levels is created once in
            // Awake.
            Levels[i].num_tracks = 0;
        }

        // get all tracks
        int last_id = ApplicationData.GetLastTrackID();
        for (int id = 1; id <= last_id; id++)
		{
			string Mapname = ApplicationData.TrackName(id);
			// Ids without an "_info" key are skipped, so gaps in the id range simply produce no
			// entry.
			if (PlayerPrefs.HasKey(Mapname + "_info")) 
			{
				// LoadTrack fills the ApplicationData level_ fields, and these are copied into a
				// new Track right after, so the order of the two steps matters.
				ApplicationData.LoadTrack(id, false);
				Track Track = new Track();
				Track.id = id;
				Track.level_number = ApplicationData.level_number; 
				Track.build_price = ApplicationData.level_build_price;
				Track.build_points = ApplicationData.level_build_points;
				Track.build_result = ApplicationData.level_build_result;
				Track.race_time = ApplicationData.level_race_time;
				Track.car_damage = ApplicationData.level_car_damage;
				Track.race_points = ApplicationData.level_race_points;
				Track.score = ApplicationData.level_score;
				Track.campain = ApplicationData.IsCampainTrack(id);
                Track.favorit = PlayerPrefs.HasKey(Mapname + "_favorit");
                Tracks.Add(Track);
                Levels[Track.level_number].num_tracks++;
            }
		}
	}

	// Prepare fetch level tracks
	// Needs LoadAllTrackInfos to get the Track List
	public void InitFetchLevelTracks(int level)
	{
		fetch_level = level;
		fetch_track_index = 0;
	}

    public int LevelGetNumTracks()
	{
		// Uses the level chosen by the last InitFetchLevelTracks call.
		return Levels[fetch_level].num_tracks;
	}
	
    // Get number of tracks for given level
    public int LevelGetNumTracks(int level)
    {
        return Levels[level].num_tracks;
    }

    // Return the track at the given index of the fetch level
    public Track FetchTrack(int index)
	{
		// Counts only tracks of the fetch level. With levels [2,1,2] in Tracks and fetch level 2,
		// index 1 returns the third track. An index past the level's count returns null.
		int track_index = 0;

		foreach (Track Track in Tracks) {
			if (Track.level_number == fetch_level) {
				if (track_index == index) {
					return Track;
				}
				track_index++;
			}
		}
		return null;
	}

    // Delete a track and reload the track infos
    public void DeleteTrack(int track_id)
    {
        // delete track
        ApplicationData.DeleteTrack(track_id);

        // update track infos
        LoadAllTrackInfos();
    }

    // Toggle the favorite state of a track
	// Needs LoadAllTrackInfos to get the Track List
	public void ToggleFavorit(int track_id)
    {
        foreach (Track Track in Tracks) {
			if (Track.id == track_id) 
			{
				// Changes the shared Track object, so callers holding the same instance see the
				// new state. The PlayerPrefs key presence is what LoadAllTrackInfos reads back as
				// favorit.
				Track.favorit = !Track.favorit;	
				string Mapname = ApplicationData.TrackName(track_id);
				if (Track.favorit) 
				{
					PlayerPrefs.SetString(Mapname + "_favorit", "1");				
					PlayerPrefs.Save();				
				} else {
					PlayerPrefs.DeleteKey(Mapname + "_favorit");				
				}
				break;
			}
		}
	}

	// Prepare fetch favorite tracks
	public void InitFetchFavoriteTracks()
	{
		fetch_favorite_index = 0;
	}

	// Get the number of favorite tracks
	public int FavoritesGetNumTracks()
	{
		int favorites = 0;
		foreach (Track Track in Tracks) {
			if (Track.favorit) {
				favorites++;
			}
		}
		return favorites;
	}
	
	// Fetch the next favorite track
	public Track FetchFavoriteTrack(int index)
	{
		// Same index-based scan as FetchTrack, but over favorites. It returns null when index
		// reaches the favorite count.
		int track_index = 0;
		
		foreach (Track Track in Tracks) {
			if (Track.favorit) {
				if (track_index == index) {
					return Track;
				}
				track_index++;
			}
		}
		return null;
    }

    // Get best price od level
    public int GetBestPrice(int level)
    {
        // The large start value acts as the bound for the minimum search. A level with no tracks
        // returns 0 instead.
        int best_price = 10000000;
        bool found = false;
        foreach (Track Track in Tracks) {
            if (Track.level_number == level && Track.build_price < best_price) {
				best_price = Track.build_price;
                found = true;
			}
		}
        if (!found)
        {
            return 0;
        }
        return best_price;
    }

    // Get best time of level
    public float GetBestTime(int level)
    {
        float best_time = 10000000.0f;
        bool found = false;
        foreach (Track Track in Tracks)
        {
            // A race_time of 0 counts as not raced and is ignored, so a level whose tracks are all
            // unraced returns 0.
            if (Track.level_number == level && Track.race_time > 0 && Track.race_time < best_time)
            {
                best_time = Track.race_time;
                found = true;
            }
        }
        if (!found)
        {
            return 0.0f;
        }
        return best_time;
    }

    // Single Tracks
    public class Track
    {
        public int id;
        public int level_number;
        public int build_price;
        public int build_points;
        public string build_result;
        public float race_time;
        public float car_damage;
        public int race_points;
        public int score;
        public bool campain;
        public bool favorit;
    }

    public class Level
    {
        public int num_tracks;
    }
}
