/*
 * Runs online play against a GameServer started in the test process and a bare SmartFox client
 * acting as the other player, and checks invitation, shots sent both ways, a name already in use
 * and a lost connection as the GUI shows them. Serve passes 0 to the server and reads back
 * server.Port for the game's ConnectionManager. Each test closes both clients and stops the server
 * in finally, so the next test starts without them.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using Sfs2X;
using Sfs2X.Core;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using Sfs2X.Requests;
using SfsServer;
using UnityEngine;
using Xunit;

public class OnlineTests
{
	static ConnectionManager Net { get { return ConnectionManager.getInstance(); } }

	/// <summary>Frames with a little real time each, so that the network threads keep up.</summary>
	static void Until(Func<bool> condition, SmartFox other = null)
	{
		// ProcessEvents hands the opponent's queued events to its listeners on this thread; the 2
		// ms sleep each frame gives the network threads real time, since 30 game seconds are only
		// 1500 frames.
		Play.Until(() => { if (other != null) other.ProcessEvents(); Thread.Sleep(2); return condition(); });
	}

	static GameServer Serve()
	{
		Play.Start();
		var server = new GameServer(0);
		server.Start();
		Net.ServerPort = server.Port;
		return server;
	}

	static void LogIn(string name)
	{
		Play.Click("PlayOnlineButton_Retina");
		Until(() => Play.Gui.CurrentScreen == ScreenList.ENTER_USER_NAME);
		Engine.TypeText(name);
		Engine.Step();
		Play.Click("Button", "LOGIN");
	}

	/// <summary>A bare client in the lobby of the game's zone; the messages it gets go to the list.</summary>
	static SmartFox Opponent(GameServer server, string name, List<BaseEvent> got)
	{
		var sfs = new SmartFox();
		sfs.AddEventListener(SFSEvent.PRIVATE_MESSAGE, got.Add);
		sfs.AddEventListener(SFSEvent.OBJECT_MESSAGE, got.Add);
		sfs.Connect("127.0.0.1", server.Port);
		Until(() => sfs.IsConnected, sfs);
		// An empty password, and the same zone as the game uses.
		sfs.Send(new LoginRequest(name, "", Net.zone));
		sfs.Send(new JoinRoomRequest(ConnectionManager.LobbyRoom));
		Until(() => sfs.LastJoinedRoom != null, sfs);
		return sfs;
	}

	static void Close(SmartFox other, GameServer server)
	{
		if (other != null) other.Disconnect();
		Net.CloseConnection();
		server.Stop();
	}

	static string At(int id)
	{
		Vector3 p = Play.PenAt(id);
		return string.Format(CultureInfo.InvariantCulture, "{0},{1},{2},{3}", id, p.x, p.y, p.z);
	}

	[Fact]
	public void InvitedOpponentPlaysAndShotsArriveBothWays()
	{
		GameServer server = Serve();
		var got = new List<BaseEvent>();
		SmartFox bob = null;
		try
		{
			bob = Opponent(server, "Bob", got);
			LogIn("Alice");
			Until(() => Play.Find("LobbyItem", "Bob") != null, bob);
			Play.Click("LobbyItem", "Bob");
			Play.Click("Button", "Invite");
			Until(() => got.Exists(e => Equals(e.Params["message"], "HOST_NAMEAlice")), bob);
			// The sender id is taken from the first event received, which must be the invitation.
			int alice = ((User)got[0].Params["sender"]).Id;
			bob.Send(new JoinRoomRequest("Alice"));
			// Sent in this order, the pen id arrives before the acceptance.
			bob.Send(new PrivateMessageRequest("PENID 2", alice));
			bob.Send(new PrivateMessageRequest("INVITATION_ACCEPTED", alice));
			Until(() => Play.Gui.CurrentScreen == ScreenList.GAME_SCREEN, bob);
			Assert.Equal("Alice", Play.Model.CurrentPlayer.Name);

			Play.Drag(200, 400, 200, 300);
			BaseEvent shot = null;
			Until(() => (shot = got.Find(e => e.Type == SFSEvent.OBJECT_MESSAGE)) != null, bob);
			Assert.True(Play.PenAt(0).y > 1, "the pen did not move");
			// Each pen is sent as "id,x,y,z" in invariant culture; At builds the same strings, so
			// the sent positions must match the local pens exactly.
			Assert.Equal(new[] { At(0), At(1) }, ((ISFSObject)shot.Params["message"]).GetUtfStringArray("PenDetails"));
			Assert.Equal("Bob", Play.Model.CurrentPlayer.Name);

			ISFSObject reply = new SFSObject();
			// Pen 0 stays where it is and pen 1 moves to (3, -2, 0), which the game must apply
			// when the turn comes back.
			reply.PutUtfStringArray("PenDetails", new[] { At(0), "1,3,-2,0" });
			bob.Send(new ObjectMessageRequest(reply));
			Until(() => Play.Model.CurrentPlayer.Name == "Alice", bob);
			Assert.Equal(new Vector3(3, -2, 0), Play.PenAt(1));
			Assert.Equal(ScreenList.GAME_SCREEN, Play.Gui.CurrentScreen);
		}
		finally { Close(bob, server); }
	}

	[Fact]
	public void TakenNameCannotJoinTheLobby()
	{
		GameServer server = Serve();
		SmartFox first = null;
		try
		{
			first = Opponent(server, "Alice", new List<BaseEvent>());
			LogIn("Alice");
			// Logging in a second time with the same name must end on the screen that refuses the
			// lobby.
			Until(() => Play.Gui.CurrentScreen == ScreenList.UNABLE_TO_JOIN_LOBBY);
			Assert.NotNull(Play.Find("NormalTextCenter", "The user name 'Alice' is already in use"));
		}
		finally { Close(first, server); }
	}

	[Fact]
	public void StoppedServerLosesTheConnectionAndCannotBeReached()
	{
		GameServer server = Serve();
		try
		{
			LogIn("Alice");
			// Waiting for one attendee, Alice alone, makes sure the lobby is joined before the
			// server stops.
			Until(() => Net.LobbyAttendee.Count == 1);
			server.Stop();
			Until(() => Play.Gui.CurrentScreen == ScreenList.CONNECTION_LOST);
			Assert.NotNull(Play.Find("NormalTextCenter", "The connection to the game server was lost."));
			Play.Click("Button", "OK");
			Play.Click("PlayOnlineButton_Retina");
			// After the lost-connection screen is dismissed, a new attempt must fail on its own
			// screen.
			Until(() => Play.Gui.CurrentScreen == ScreenList.CONNECTION_FAILED);
			Assert.NotNull(Play.Find("NormalTextCenter", "The game server cannot be reached. Please try again later."));
		}
		finally { Close(null, server); }
	}
}
