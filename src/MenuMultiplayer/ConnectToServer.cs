/*
 * Multiplayer connect panel built on Unity's legacy networking. The user types a server address,
 * which is saved to PlayerPrefs and restored next time, and NetworkController makes the
 * connection. Unity then calls OnConnectedToServer, OnFailedToConnect or OnDisconnectedFromServer
 * on this component. Each handler updates the status text, swaps the Connect and Disconnect
 * buttons and shows or hides the lobby.
 */
using UnityEngine;
using UnityEngine.UI;

namespace MenuMultiplayer
{
	public class ConnectToServer : MonoBehaviour
	{

        public InputField ServerIPInput;
        string server_ip;

        public Text ConnectStatus;

        public GameObject ConnectButton;
        public GameObject DisconnectButton;
        public GameObject Lobby;

        NetworkController NetController;

        void Start ()
		{
            // The controller is looked up by its root path /NetworkController.
            NetController = GameObject.Find("/NetworkController").GetComponent<NetworkController>();
            server_ip = PlayerPrefs.GetString("ConnectServerIP", string.Empty);
            ServerIPInput.text = server_ip;
            // On first activation Start runs after OnEnable, so this empty status replaces the
            // text OnEnable set.
            ConnectStatus.text = string.Empty;
            DisconnectButton.SetActive(false);
		}

		// Update is called once per frame
		void Update ()
		{
		}

        public void ConnectServer()
        {
            server_ip = ServerIPInput.text;
            PlayerPrefs.SetString("ConnectServerIP", server_ip);
            // The address is saved before connecting, so it is remembered even if the attempt
            // fails.
            PlayerPrefs.Save();
            ConnectStatus.text = "Connecting to " + server_ip;
            NetworkConnectionError result = NetController.ConnectClientToServer(server_ip);

            // NoError only means the attempt started. Success arrives later in
            // OnConnectedToServer, and a later failure arrives in OnFailedToConnect, which
            // restores the Connect button.
            if (result != NetworkConnectionError.NoError)
            {
                ConnectStatus.text = result.ToString();
            }
            else
            {
                ConnectButton.SetActive(false);
                DisconnectButton.SetActive(true);
            }
        }

        void OnFailedToConnect(NetworkConnectionError error)
        {
            ConnectStatus.text = "Error: " + error.ToString();
            ConnectButton.SetActive(true);
            DisconnectButton.SetActive(false);
        }

        void OnDisconnectedFromServer(NetworkDisconnection info)
        {
            // On a host this reports the local server shutting down. Only clients update the
            // status text, but the buttons and lobby are reset either way.
            if (Network.isServer)
                Debug.Log("Local server connection disconnected.");
            else
            {
                if (info == NetworkDisconnection.LostConnection)
                {
                    Debug.Log("Lost connection to the server");
                    ConnectStatus.text = "Lost connection to the server.";
                }
                else
                {
                    Debug.Log("Successfully disconnected from the server");
                    ConnectStatus.text = "Disconnected from the server.";
                }
            }

            ConnectButton.SetActive(true);
            DisconnectButton.SetActive(false);
            Lobby.SetActive(false);
        }

        void OnConnectedToServer()
        {
            Debug.Log("Client connected");
            ConnectStatus.text = "Connected :)";
            Lobby.SetActive(true);
            DisconnectButton.SetActive(true);
            ConnectButton.SetActive(false);
        }

        /// <summary>
        /// Event Function
        /// </summary>
        /// <param name="back"></param>
        public void Disconnect(bool back)
        {
            // 200 is the timeout in milliseconds for notifying the other side of the disconnect.
            Network.Disconnect(200);
            ConnectStatus.text = "Disconnected from server.";
            ConnectButton.SetActive(true);
            DisconnectButton.SetActive(false);
            // Passing back = true also hides this panel; false keeps it open.
            this.gameObject.SetActive(!back);
        }

        void OnEnable()
        {
            ConnectStatus.text = "Not connected to a server.";
            // Connect is offered only when neither a client nor a server is running; Disconnect is
            // offered only to a client.
            ConnectButton.SetActive(!Network.isClient && !Network.isServer);
            DisconnectButton.SetActive(Network.isClient);
        }
	}
}
