// Stand-in for a SmartFox 2X game server: keeps zones (made on demand, each with "The Lobby"), users and
// rooms, and routes room events, private messages and object messages between the clients of the Sfs2X
// stand-in. Speaks the line protocol of ../Sfs2X/Protocol.cs; one thread per client, one lock for all state.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Sfs2X.Util;

namespace SfsServer
{
    public class GameServer
    {
        public const string LobbyName = "The Lobby";

        class Client
        {
            public TcpClient Tcp;
            public StreamWriter Writer;
            public int Id;
            public string Name;
            public Zone Zone; // null until logged in
            public readonly List<SRoom> Rooms = new List<SRoom>(); // in join order
        }

        class SRoom
        {
            public int Id, Max;
            public string Name;
            public Client Creator; // null for the lobby
            public readonly List<Client> Users = new List<Client>();
        }

        class Zone
        {
            public SRoom Lobby;
            public readonly List<SRoom> Rooms = new List<SRoom>();
            public readonly List<Client> Users = new List<Client>();
        }

        readonly object sync = new object();
        readonly Dictionary<string, Zone> zones = new Dictionary<string, Zone>();
        readonly List<Client> clients = new List<Client>();
        readonly int requestedPort;
        TcpListener listener;
        int nextUserId, nextRoomId;
        bool stopped;

        public GameServer(int port) { requestedPort = port; }

        public int Port { get; private set; }

        public void Start()
        {
            listener = new TcpListener(IPAddress.Loopback, requestedPort);
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            new Thread(AcceptLoop) { IsBackground = true, Name = "GameServer accept" }.Start();
        }

        public void Stop()
        {
            lock (sync)
            {
                stopped = true;
                try { listener.Stop(); } catch { }
                foreach (Client c in clients.ToArray()) Close(c);
            }
        }

        void AcceptLoop()
        {
            while (true)
            {
                TcpClient tcp;
                try { tcp = listener.AcceptTcpClient(); } catch { return; }
                Client c = new Client { Tcp = tcp };
                c.Writer = new StreamWriter(tcp.GetStream(), new UTF8Encoding(false)) { AutoFlush = true, NewLine = "\n" };
                lock (sync)
                {
                    if (stopped) { Close(c); return; }
                    clients.Add(c);
                }
                new Thread(() => Serve(c)) { IsBackground = true, Name = "GameServer client" }.Start();
            }
        }

        void Serve(Client c)
        {
            try
            {
                StreamReader reader = new StreamReader(c.Tcp.GetStream(), new UTF8Encoding(false));
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    lock (sync)
                    {
                        try { Handle(c, Protocol.Decode(line)); }
                        catch (Exception e) { Console.Error.WriteLine("GameServer: bad message ignored: " + e.Message); }
                    }
                }
            }
            catch { }
            lock (sync)
            {
                if (c.Zone != null) c.Zone.Users.Remove(c);
                foreach (SRoom r in c.Rooms.ToArray()) Leave(c, r, false);
                if (c.Zone != null && c.Zone.Rooms.RemoveAll(r => r.Creator == c && r.Users.Count == 0) > 0) SendRoomList(c.Zone);
                clients.Remove(c);
            }
            Close(c);
        }

        static void Close(Client c)
        {
            try { c.Tcp.Client.Shutdown(SocketShutdown.Both); } catch { }
            try { c.Tcp.Close(); } catch { }
        }

        static void Send(Client c, params string[] fields)
        {
            try { c.Writer.WriteLine(Protocol.Encode(fields)); } catch { }
        }

        static string Str(int value) { return Protocol.Str(value); }

        static SRoom Last(Client c) { return c.Rooms.Count > 0 ? c.Rooms[c.Rooms.Count - 1] : null; }

        // Called with the lock held.
        void Handle(Client c, string[] f)
        {
            if (f[0] == "LOGIN") { Login(c, f[1], f[3]); return; }
            switch (f[0])
            {
                case "JOIN": // JOIN name
                {
                    SRoom r = c.Zone.Rooms.Find(x => x.Name == f[1]);
                    if (r == null) Send(c, "JOIN_ERROR", "The room '" + f[1] + "' does not exist");
                    else Join(c, r);
                    break;
                }
                case "CREATE": // CREATE name maxUsers autoJoin(0|1)
                {
                    string name = f[1];
                    int max = Protocol.Int(f[2]);
                    if (c.Zone.Rooms.Exists(x => x.Name == name)) Send(c, "JOIN_ERROR", "A room named '" + name + "' already exists");
                    else
                    {
                        SRoom r = new SRoom { Id = ++nextRoomId, Name = name, Max = max, Creator = c };
                        c.Zone.Rooms.Add(r);
                        SendRoomList(c.Zone);
                        if (f[3] == "1") Join(c, r);
                    }
                    break;
                }
                case "LEAVE": // LEAVE roomId (-1: last joined room)
                {
                    int id = Protocol.Int(f[1]);
                    SRoom r = id < 0 ? Last(c) : c.Rooms.Find(x => x.Id == id);
                    if (r != null) Leave(c, r, true);
                    break;
                }
                case "PM": // PM recipientId message
                {
                    int id = Protocol.Int(f[1]);
                    Client to = c.Zone.Users.Find(u => u.Id == id);
                    if (to != null && to != c) Send(to, "PM", Str(c.Id), c.Name, f[2]);
                    break;
                }
                case "OBJ": // OBJ payload...
                {
                    SRoom r = Last(c);
                    if (r == null) break;
                    string[] msg = new[] { "OBJ", Str(c.Id), c.Name }.Concat(f.Skip(1)).ToArray();
                    foreach (Client u in r.Users) if (u != c) Send(u, msg);
                    break;
                }
            }
        }

        void Login(Client c, string name, string zoneName)
        {
            if (string.IsNullOrWhiteSpace(name)) { Send(c, "LOGIN_ERROR", "The user name must not be empty"); return; }
            Zone z;
            // A zone name not seen before gets a new zone with its lobby here, whereas a SmartFox
            // server answers a login to a zone it does not define with a login error.
            if (!zones.TryGetValue(zoneName, out z))
            {
                zones[zoneName] = z = new Zone();
                z.Lobby = new SRoom { Id = ++nextRoomId, Name = LobbyName, Max = 10000 };
                z.Rooms.Add(z.Lobby);
            }
            if (z.Users.Exists(u => u.Name == name)) { Send(c, "LOGIN_ERROR", "The user name '" + name + "' is already in use"); return; }
            c.Id = ++nextUserId;
            c.Name = name;
            c.Zone = z;
            z.Users.Add(c);
            List<string> msg = new List<string> { "LOGIN", Str(c.Id), name, zoneName };
            AddRooms(msg, z);
            Send(c, msg.ToArray());
        }

        void Join(Client c, SRoom r)
        {
            if (c.Rooms.Contains(r)) { Send(c, "JOIN_ERROR", "You are already in the room '" + r.Name + "'"); return; }
            if (r.Users.Count >= r.Max) { Send(c, "JOIN_ERROR", "The room '" + r.Name + "' is full"); return; }
            SRoom last = Last(c);
            if (last != null) Leave(c, last, true);
            r.Users.Add(c);
            c.Rooms.Add(r);
            List<string> msg = new List<string> { "JOIN", Str(r.Id), r.Name, Str(r.Max) };
            foreach (Client u in r.Users) { msg.Add(Str(u.Id)); msg.Add(u.Name); }
            Send(c, msg.ToArray());
            foreach (Client u in r.Users) if (u != c) Send(u, "ENTER", Str(r.Id), Str(c.Id), c.Name);
        }

        void Leave(Client c, SRoom r, bool tellLeaver)
        {
            r.Users.Remove(c);
            c.Rooms.Remove(r);
            if (tellLeaver) Send(c, "LEFT", Str(r.Id));
            foreach (Client u in r.Users) Send(u, "EXIT", Str(r.Id), Str(c.Id), c.Name);
            // As SmartFox's default remove mode for a regular room: removed once empty and its creator gone.
            if (r.Users.Count == 0 && r != c.Zone.Lobby && !c.Zone.Users.Contains(r.Creator))
            {
                c.Zone.Rooms.Remove(r);
                SendRoomList(c.Zone);
            }
        }

        static void AddRooms(List<string> msg, Zone z)
        {
            foreach (SRoom r in z.Rooms) { msg.Add(Str(r.Id)); msg.Add(r.Name); msg.Add(Str(r.Max)); }
        }

        static void SendRoomList(Zone z)
        {
            List<string> msg = new List<string> { "ROOMS" };
            AddRooms(msg, z);
            string[] fields = msg.ToArray();
            foreach (Client u in z.Users) Send(u, fields);
        }
    }
}
