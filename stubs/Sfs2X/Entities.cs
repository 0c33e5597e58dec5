// Stand-in for the SmartFox 2X client API (Sfs2X.Entities, .Managers, .Data): users, rooms, the room
// manager and the SFSObject payload (only string arrays are supported).
using System.Collections.Generic;
using Sfs2X.Util;

namespace Sfs2X.Entities
{
    public interface User
    {
        int Id { get; }
        string Name { get; }
    }

    public interface Room
    {
        int Id { get; }
        string Name { get; }
        int MaxUsers { get; }
        List<User> UserList { get; }
    }

    public class SFSUser : User
    {
        public SFSUser(int id, string name) { Id = id; Name = name; }
        public int Id { get; private set; }
        public string Name { get; internal set; }
    }

    public class SFSRoom : Room
    {
        readonly List<User> userList = new List<User>();
        public SFSRoom(int id, string name, int maxUsers) { Id = id; Name = name; MaxUsers = maxUsers; }
        public int Id { get; private set; }
        public string Name { get; internal set; }
        public int MaxUsers { get; internal set; }
        public List<User> UserList { get { return userList; } }
    }
}

namespace Sfs2X.Entities.Managers
{
    public interface IRoomManager
    {
        bool ContainsRoom(object idOrName);
    }

    /// <summary>
    /// ContainsRoom casts its argument to a string, so a numeric room id throws
    /// InvalidCastException here, while SmartFox's room manager also finds rooms by id.
    /// </summary>
    public class SFSRoomManager : IRoomManager
    {
        internal readonly List<Room> Rooms = new List<Room>();

        // The game names rooms by their names.
        public bool ContainsRoom(object idOrName) { return Find((string)idOrName) != null; }

        internal Room Find(string name) { return Rooms.Find(r => r.Name == name); }
    }
}

namespace Sfs2X.Entities.Data
{
    public interface ISFSObject
    {
        void PutUtfStringArray(string key, string[] val);
        string[] GetUtfStringArray(string key);
    }

    public class SFSObject : ISFSObject
    {
        readonly Dictionary<string, string[]> data = new Dictionary<string, string[]>();

        public SFSObject() { }

        public void PutUtfStringArray(string key, string[] val) { data[key] = (string[])val.Clone(); }

        public string[] GetUtfStringArray(string key)
        {
            string[] val;
            return data.TryGetValue(key, out val) ? val : null;
        }

        // Wire form: key, element count, elements..., repeated per key.
        internal void Encode(List<string> fields)
        {
            foreach (KeyValuePair<string, string[]> kv in data)
            {
                fields.Add(kv.Key);
                fields.Add(Protocol.Str(kv.Value.Length));
                fields.AddRange(kv.Value);
            }
        }

        /// <summary>
        /// Read from text fields here, not SmartFox's binary form; a count past the last field
        /// leaves that array's remaining entries null.
        /// </summary>
        internal static SFSObject Decode(string[] fields, int start)
        {
            SFSObject obj = new SFSObject();
            int i = start;
            while (i + 1 < fields.Length)
            {
                string key = fields[i];
                int count = Protocol.Int(fields[i + 1]);
                i += 2;
                string[] val = new string[count];
                for (int j = 0; j < count && i < fields.Length; j++) val[j] = fields[i++];
                obj.data[key] = val;
            }
            return obj;
        }
    }
}
