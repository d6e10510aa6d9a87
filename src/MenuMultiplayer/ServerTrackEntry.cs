/*
 * One row in the host's track picker, labelled with the track's level number. Selected rows get a
 * click handler that asks the picker to remove them by their list_id and track_id. Favorite rows
 * use AddButton to append their track. If a thumbnail named track<id>.jpg exists under the
 * persistent data path, it replaces the row's image.
 */
using UnityEngine;
using System.IO;
using UnityEngine.UI;

namespace MenuMultiplayer
{
    public class ServerTrackEntry : MonoBehaviour {
			public RawImage TrackImage;
			public Text Track;
			public Button AddButton;
			public int list_id;
			public int track_id;

		void Start ()
		{

		}

		void Update ()
		{

		}

		public void SetupEntry(MenuTrackController.Track TrackInfo, Transform parent, float y, ServerRaceSelectTracks main, bool is_selected, int set_list_id)
		{
			this.transform.SetParent(parent);
			this.transform.localScale = new Vector3(1f, 1f, 1f);
			this.transform.localPosition = new Vector3(0f, y, 0f);

			Track.text = "Level "+TrackInfo.level_number;
			list_id = set_list_id;
			track_id = TrackInfo.id;
			if (is_selected)
			{
				Button new_button = this.gameObject.AddComponent<Button>();
				new_button.onClick.AddListener(() => {
					// The handler reads list_id and track_id when clicked, so it uses the values
					// stored above.
					main.RemoveTrack(this.gameObject, list_id, track_id);
				});
			}
			else
			{
				AddButton.onClick.RemoveAllListeners();
				AddButton.onClick.AddListener(() => {
					main.AddTrack(TrackInfo);
				});
			}

			string base_path = Application.persistentDataPath+"/TrackImages/";
			string track_image = base_path + "track" +TrackInfo.id+".jpg";
			if (File.Exists(track_image))
			{
				byte[] texture_data = File.ReadAllBytes(track_image);
				Texture2D new_image = new Texture2D(256, 256);
				// LoadImage replaces the 256x256 starting size with the file's own dimensions.
				new_image.LoadImage(texture_data);
				TrackImage.texture = new_image;
			}
		}
    }
}
