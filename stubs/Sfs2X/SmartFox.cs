// Stand-in for the SmartFox 2X client API (Sfs2X): the SmartFox client object. It talks to the SfsServer
// stand-in over TCP with the line protocol of Protocol.cs. A background thread connects and reads lines
// into a queue; ProcessEvents (on the caller's thread) applies each message to the client state
// (MySelf, rooms, joined rooms, user lists) and then calls the listeners of the matching event.
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Sfs2X.Core;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using Sfs2X.Entities.Managers;
using Sfs2X.Requests;
using Sfs2X.Util;

namespace Sfs2X
{
    public class SmartFox
    {
        class Conn
        {
            public readonly TcpClient Tcp = new TcpClient();
            public StreamWriter Writer;
            public volatile bool Closed; // closed by Disconnect(): its pending messages are dropped
        }

        readonly object sync = new object();
        readonly Queue<KeyValuePair<Conn, string[]>> inbox = new Queue<KeyValuePair<Conn, string[]>>();
        readonly Dictionary<string, List<EventListenerDelegate>> listeners = new Dictionary<string, List<EventListenerDelegate>>();
        readonly Dictionary<int, SFSUser> users = new Dictionary<int, SFSUser>(); // one User object per id
        readonly Dictionary<int, SFSRoom> rooms = new Dictionary<int, SFSRoom>(); // one Room object per id
        readonly SFSRoomManager roomManager = new SFSRoomManager();
        readonly List<Room> joined = new List<Room>(); // in join order
        Conn conn; // current connection (connecting or connected), null when none
        bool connected;

        public SmartFox() { }

        public bool IsConnected { get { return connected; } }
        public User MySelf { get; private set; }
        public IRoomManager RoomManager { get { return roomManager; } }
        public Room LastJoinedRoom { get { return joined.Count > 0 ? joined[joined.Count - 1] : null; } }
        public List<Room> JoinedRooms { get { return new List<Room>(joined); } }
        public Room GetRoomByName(string name) { return roomManager.Find(name); }

        /// <summary>
        /// Listeners can only be added in this stub; SmartFox also has RemoveEventListener and
        /// RemoveAllEventListeners.
        /// </summary>
        public void AddEventListener(string eventType, EventListenerDelegate listener)
        {
            List<EventListenerDelegate> list;
            if (!listeners.TryGetValue(eventType, out list)) listeners[eventType] = list = new List<EventListenerDelegate>();
            list.Add(listener);
        }

        public void Connect(string host, int port)
        {
            Conn c = new Conn();
            lock (sync)
            {
                if (conn != null) return; // already connecting or connected
                conn = c;
            }
            new Thread(() => Run(c, host, port)) { IsBackground = true, Name = "Sfs2X network" }.Start();
        }

        public void Disconnect()
        {
            Conn c;
            lock (sync) { c = conn; conn = null; }
            if (c == null) return;
            c.Closed = true;
            connected = false;
            try { c.Tcp.Close(); } catch { }
            Enqueue(null, "#lost", "manual");
        }

        public void Send(IRequest request)
        {
            BaseRequest r = request as BaseRequest;
            Conn c = conn;
            if (r == null || !connected || c == null || c.Writer == null) return;
            string line = Protocol.Encode(r.Fields());
            try { lock (c) c.Writer.WriteLine(line); } catch { }
        }

        public void ProcessEvents()
        {
            while (true)
            {
                KeyValuePair<Conn, string[]> item;
                lock (inbox)
                {
                    if (inbox.Count == 0) return;
                    item = inbox.Dequeue();
                }
                if (item.Key != null && item.Key.Closed) continue;
                BaseEvent evt = Apply(item.Value);
                List<EventListenerDelegate> list;
                if (evt != null && listeners.TryGetValue(evt.Type, out list))
                    foreach (EventListenerDelegate listener in list.ToArray()) listener(evt);
            }
        }

        // ---- network thread ----

        void Run(Conn c, string host, int port)
        {
            bool ok = false;
            try { ok = c.Tcp.ConnectAsync(host, port).Wait(5000) && c.Tcp.Connected; } catch { }
            if (ok)
            {
                try
                {
                    NetworkStream stream = c.Tcp.GetStream();
                    c.Writer = new StreamWriter(stream, new UTF8Encoding(false)) { AutoFlush = true, NewLine = "\n" };
                    Enqueue(c, "#conn", "1");
                    StreamReader reader = new StreamReader(stream, new UTF8Encoding(false));
                    string line;
                    while ((line = reader.ReadLine()) != null) Enqueue(c, Protocol.Decode(line));
                }
                catch { }
            }
            lock (sync) if (conn == c) conn = null;
            try { c.Tcp.Close(); } catch { }
            if (!c.Closed) Enqueue(c, ok ? "#lost" : "#conn", ok ? "unknown" : "0");
        }

        void Enqueue(Conn c, params string[] fields)
        {
            lock (inbox) inbox.Enqueue(new KeyValuePair<Conn, string[]>(c, fields));
        }

        // ---- caller's thread: apply one message to the state, return the event to fire (or null) ----

        BaseEvent Apply(string[] f)
        {
            switch (f[0])
            {
                case "#conn":
                    bool success = f[1] == "1";
                    if (success) { Reset(); connected = true; }
                    return Event(SFSEvent.CONNECTION, "success", success);
                case "#lost":
                    connected = false;
                    Reset();
                    return Event(SFSEvent.CONNECTION_LOST, "reason", f[1]);
                case "LOGIN": // LOGIN id name zone (roomId roomName maxUsers)*
                    MySelf = GetUser(f, 1);
                    SetRoomList(f, 4);
                    return Event(SFSEvent.LOGIN, "user", MySelf, "zone", f[3]);
                // Only errorMessage is set; SmartFox's login and room-join errors also carry an
                // errorCode.
                case "LOGIN_ERROR":
                    return Event(SFSEvent.LOGIN_ERROR, "errorMessage", f[1]);
                // A new room list replaces the old one without an event here; SmartFox reports
                // added and removed rooms with ROOM_ADD and ROOM_REMOVE events.
                case "ROOMS": // ROOMS (roomId roomName maxUsers)*
                    SetRoomList(f, 1);
                    return null;
                case "JOIN": // JOIN roomId roomName maxUsers (userId userName)*
                {
                    SFSRoom room = GetRoom(f, 1);
                    room.UserList.Clear();
                    for (int i = 4; i + 1 < f.Length; i += 2) room.UserList.Add(GetUser(f, i));
                    joined.Remove(room);
                    joined.Add(room);
                    return Event(SFSEvent.ROOM_JOIN, "room", room);
                }
                case "JOIN_ERROR":
                    return Event(SFSEvent.ROOM_JOIN_ERROR, "errorMessage", f[1]);
                case "ENTER": // ENTER roomId userId userName
                case "EXIT":
                {
                    SFSRoom room;
                    rooms.TryGetValue(Protocol.Int(f[1]), out room);
                    User user = GetUser(f, 2);
                    if (room == null) return null;
                    room.UserList.Remove(user);
                    if (f[0] == "ENTER") room.UserList.Add(user);
                    return Event(f[0] == "ENTER" ? SFSEvent.USER_ENTER_ROOM : SFSEvent.USER_EXIT_ROOM, "user", user, "room", room);
                }
                // Leaving raises no event in this stub, while SmartFox also fires USER_EXIT_ROOM
                // for the current user.
                case "LEFT": // LEFT roomId: this client left the room
                {
                    SFSRoom room;
                    if (rooms.TryGetValue(Protocol.Int(f[1]), out room)) { joined.Remove(room); room.UserList.Clear(); }
                    return null;
                }
                case "PM": // PM senderId senderName message
                    return Event(SFSEvent.PRIVATE_MESSAGE, "message", f[3], "sender", GetUser(f, 1));
                case "OBJ": // OBJ senderId senderName payload...
                    return Event(SFSEvent.OBJECT_MESSAGE, "message", SFSObject.Decode(f, 3), "sender", GetUser(f, 1));
            }
            return null;
        }

        static BaseEvent Event(string type, params object[] keyValues)
        {
            Dictionary<string, object> args = new Dictionary<string, object>();
            for (int i = 0; i + 1 < keyValues.Length; i += 2) args[(string)keyValues[i]] = keyValues[i + 1];
            return new SFSEvent(type, args);
        }

        void Reset()
        {
            MySelf = null;
            users.Clear();
            rooms.Clear();
            roomManager.Rooms.Clear();
            joined.Clear();
        }

        SFSUser GetUser(string[] f, int i)
        {
            int id = Protocol.Int(f[i]);
            SFSUser user;
            if (!users.TryGetValue(id, out user)) users[id] = user = new SFSUser(id, f[i + 1]);
            return user;
        }

        SFSRoom GetRoom(string[] f, int i)
        {
            int id = Protocol.Int(f[i]);
            SFSRoom room;
            if (!rooms.TryGetValue(id, out room)) rooms[id] = room = new SFSRoom(id, f[i + 1], 0);
            room.Name = f[i + 1];
            room.MaxUsers = Protocol.Int(f[i + 2]);
            return room;
        }

        void SetRoomList(string[] f, int start)
        {
            roomManager.Rooms.Clear();
            for (int i = start; i + 2 < f.Length; i += 3) roomManager.Rooms.Add(GetRoom(f, i));
            foreach (int id in new List<int>(rooms.Keys))
                if (!roomManager.Rooms.Contains(rooms[id]) && !joined.Contains(rooms[id])) rooms.Remove(id);
        }
    }
}
