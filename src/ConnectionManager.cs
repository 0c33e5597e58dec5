/*
 * Runs online play around one SmartFox client whose listeners, attached in Awake and dispatched
 * from Update, move the GUI between screens. A successful connection leads to the user-name
 * screen, and a login leads straight into the lobby, whose joins, entries and exits refresh
 * LobbyAttendee. Private messages carry the invitation handshake and the opponent's pen id. Object
 * messages carry pen positions as "id,x,y,z" strings, the form PenTransformDetails builds.
 */
using System.Collections.Generic;
using System.Globalization;
using Sfs2X;
using Sfs2X.Core;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using Sfs2X.Requests;
using UnityEngine;

//Online play: the connection to the game server, the lobby, the invitations and the pens' positions
public class ConnectionManager : MonoBehaviour
{
	private static ConnectionManager uniqueInstance;
	public const string LobbyRoom = "The Lobby";

	public string ServerIP = "127.0.0.1";
	public int ServerPort = 9933;
	public string zone = "TableGame";
	public SmartFox smartFox = new SmartFox();
	public string MessageContainer = string.Empty;
	public Pen LocalPen;
	public Pen RemotePen;
	public User RemoteUser;
	public List<User> LobbyAttendee = new List<User>();
	// The last positions received for each player id, 0 to 3.
	public string[] RemoteFrames = new string[4];
	private List<string> penTransformDetails = new List<string>();
	private GUIScript m_GuiScript;

	public static ConnectionManager getInstance()
	{
		// Unity's bool test on an Object is false for a destroyed one too, so a lost instance is
		// looked up in the scene again or made anew.
		if (!uniqueInstance)
		{
			uniqueInstance = (ConnectionManager)FindObjectOfType(typeof(ConnectionManager));
			if (!uniqueInstance)
			{
				var container = new GameObject();
				container.name = "ConnectionManagerContainer";
				uniqueInstance = container.AddComponent(typeof(ConnectionManager)) as ConnectionManager;
			}
		}
		return uniqueInstance;
	}

	public GUIScript guiScript
	{
		get
		{
			if (!m_GuiScript)
			{
				m_GuiScript = (GUIScript)FindObjectOfType(typeof(GUIScript));
			}
			return m_GuiScript;
		}
	}

	//Each pen's current transform, "id,x,y,z", as sent after a shot
	public List<string> PenTransformDetails
	{
		get
		{
			// The one list is cleared and refilled on each read, so a list got earlier changes
			// with the next read.
			penTransformDetails.Clear();
			foreach (Player p in GameModel.getInstance().Players)
			{
				Vector3 position = GameObject.Find(p.Id.ToString()).transform.position;
				// Invariant culture keeps the decimal point a dot, so the commas stay field
				// separators: player 2 at (1.5, -0.25, 0) gives "2,1.5,-0.25,0", which
				// OnObjectMessage parses with the same culture.
				penTransformDetails.Add(string.Format(CultureInfo.InvariantCulture, "{0},{1},{2},{3}", p.Id, position.x, position.y, position.z));
			}
			return penTransformDetails;
		}
	}

	void Awake()
	{
		smartFox.AddEventListener(SFSEvent.CONNECTION, OnConnection);
		smartFox.AddEventListener(SFSEvent.CONNECTION_LOST, OnConnectionLost);
		smartFox.AddEventListener(SFSEvent.LOGIN, OnLogin);
		smartFox.AddEventListener(SFSEvent.LOGIN_ERROR, OnJoinError);
		smartFox.AddEventListener(SFSEvent.ROOM_JOIN_ERROR, OnJoinError);
		smartFox.AddEventListener(SFSEvent.ROOM_JOIN, OnRoomUsersChanged);
		smartFox.AddEventListener(SFSEvent.USER_ENTER_ROOM, OnRoomUsersChanged);
		smartFox.AddEventListener(SFSEvent.USER_EXIT_ROOM, OnRoomUsersChanged);
		smartFox.AddEventListener(SFSEvent.PRIVATE_MESSAGE, OnPrivateMessage);
		smartFox.AddEventListener(SFSEvent.OBJECT_MESSAGE, OnObjectMessage);
	}

	void Update()
	{
		// Queued client events are dispatched from here, so every handler below runs inside
		// Update; without this call none of them runs.
		smartFox.ProcessEvents();
	}

	public void ConnectToServer()
	{
		smartFox.Connect(ServerIP, ServerPort);
	}

	public void JoinLobbyRoom()
	{
		smartFox.Send(new JoinRoomRequest(LobbyRoom));
	}

	public void CloseConnection()
	{
		smartFox.Disconnect();
	}

	private void Show(ScreenList screen, string message)
	{
		MessageContainer = message;
		guiScript.CurrentScreen = screen;
	}

	private void OnConnection(BaseEvent evt)
	{
		if ((bool)evt.Params["success"])
		{
			guiScript.CurrentScreen = ScreenList.ENTER_USER_NAME;
		}
		else
		{
			Show(ScreenList.CONNECTION_FAILED, "The game server cannot be reached. Please try again later.");
		}
	}

	private void OnConnectionLost(BaseEvent evt)
	{
		// CloseConnection's own disconnect reports the reason "manual" and shows no screen; any
		// other loss does.
		if ((string)evt.Params["reason"] != "manual")
		{
			Show(ScreenList.CONNECTION_LOST, "The connection to the game server was lost.");
		}
	}

	private void OnLogin(BaseEvent evt)
	{
		JoinLobbyRoom();
	}

	private void OnJoinError(BaseEvent evt)
	{
		// Only a refused login or lobby join keeps the player out; a game room join refused while in
		// a room (the guest accepting play again is still in the host's room) leaves it where it is.
		if (evt.Type == SFSEvent.ROOM_JOIN_ERROR && smartFox.JoinedRooms.Count > 0)
		{
			print("Room join refused: " + evt.Params["errorMessage"]);
			return;
		}
		Show(ScreenList.UNABLE_TO_JOIN_LOBBY, (string)evt.Params["errorMessage"]);
	}

	private void OnRoomUsersChanged(BaseEvent evt)
	{
		Room room = (Room)evt.Params["room"];
		if (room.Name == LobbyRoom)
		{
			// A new list each time, so a reference taken earlier keeps the old attendees.
			LobbyAttendee = new List<User>(room.UserList);
		}
	}

	private void OnPrivateMessage(BaseEvent evt)
	{
		string message = (string)evt.Params["message"];
		User sender = (User)evt.Params["sender"];
		// An invitation and a play-again offer give the same prompt, and their text may go on
		// after the keyword; a message matching no branch is ignored.
		if (message.StartsWith("HOST_NAME") || message.StartsWith("PLAY_AGAIN"))
		{
			RemoteUser = sender;
			Show(ScreenList.GOT_INVITATION, sender.Name + " invites you to play. Do you accept?");
		}
		else if (message.StartsWith("PENID "))
		{
			// "PENID 3" loses its six-character prefix, leaving "3", and RemotePen becomes pen 3;
			// anything but a number after the prefix throws FormatException.
			RemotePen = LevelManager.getInstance().GetPenById(int.Parse(message.Substring("PENID ".Length)));
		}
		else if (message == "INVITATION_ACCEPTED")
		{
			guiScript.StartCoroutine(guiScript.StartOnlineGameWithDelay());
		}
		else if (message == "INVITATION_DECLINED")
		{
			Show(ScreenList.INVITATION_DECLINED, sender.Name + " declined your invitation.");
		}
		else if (message == "INVITATION_CANCELLED")
		{
			Show(ScreenList.INVITATION_CANCELLED, sender.Name + " cancelled the invitation.");
		}
		else if (message == "QUIT_GAME")
		{
			Show(ScreenList.OPPONENT_QUIT, sender.Name + " has left the game.");
		}
	}

	//The opponent's shot has ended: its pens are put where it left them and the turn passes
	private void OnObjectMessage(BaseEvent evt)
	{
		ISFSObject message = (ISFSObject)evt.Params["message"];
		foreach (string detail in message.GetUtfStringArray("PenDetails"))
		{
			string[] values = detail.Split(',');
			// "1,2.5,-0.75,0" is kept in RemoteFrames[1] and moves the object named "1" to (2.5,
			// -0.75, 0); an id outside 0 to 3 throws before that pen moves.
			RemoteFrames[int.Parse(values[0])] = detail;
			GameObject.Find(values[0]).transform.position = new Vector3(
				float.Parse(values[1], CultureInfo.InvariantCulture),
				float.Parse(values[2], CultureInfo.InvariantCulture),
				float.Parse(values[3], CultureInfo.InvariantCulture));
		}
		// Raised only after every listed pen is placed, as ShootCurrentPen raises it after a local
		// shot.
		UpdateFrame.MonitorPenMovement = true;
	}
}
