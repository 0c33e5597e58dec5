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
        public override string ToString() { return "[User: " + Name + ", Id: " + Id + "]"; }
    }

    public class SFSRoom : Room
    {
        readonly List<User> userList = new List<User>();
        public SFSRoom(int id, string name, int maxUsers) { Id = id; Name = name; MaxUsers = maxUsers; }
        public int Id { get; private set; }
        public string Name { get; internal set; }
        public int MaxUsers { get; internal set; }
        public List<User> UserList { get { return userList; } }
        public override string ToString() { return "[Room: " + Name + ", Id: " + Id + "]"; }
    }
}

namespace Sfs2X.Entities.Managers
{
    public interface IRoomManager
    {
        bool ContainsRoom(object idOrName);
    }

    public class SFSRoomManager : IRoomManager
    {
        internal readonly List<Room> Rooms = new List<Room>();

        public bool ContainsRoom(object idOrName) { return Find(idOrName) != null; }

        internal Room Find(object idOrName)
        {
            foreach (Room r in Rooms)
                if ((idOrName is string && r.Name == (string)idOrName) || (idOrName is int && r.Id == (int)idOrName))
                    return r;
            return null;
        }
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

        public void PutUtfStringArray(string key, string[] val) { data[key] = val == null ? null : (string[])val.Clone(); }

        public string[] GetUtfStringArray(string key)
        {
            string[] val;
            return data.TryGetValue(key, out val) ? val : null;
        }

        // Wire form: key, element count (-1 for null), elements..., repeated per key.
        internal void Encode(List<string> fields)
        {
            foreach (KeyValuePair<string, string[]> kv in data)
            {
                fields.Add(kv.Key);
                fields.Add(Protocol.Str(kv.Value == null ? -1 : kv.Value.Length));
                if (kv.Value != null) fields.AddRange(kv.Value);
            }
        }

        internal static SFSObject Decode(string[] fields, int start)
        {
            SFSObject obj = new SFSObject();
            int i = start;
            while (i + 1 < fields.Length)
            {
                string key = fields[i];
                int count = Protocol.Int(fields[i + 1]);
                i += 2;
                string[] val = null;
                if (count >= 0)
                {
                    val = new string[count];
                    for (int j = 0; j < count && i < fields.Length; j++) val[j] = fields[i++];
                }
                obj.data[key] = val;
            }
            return obj;
        }
    }
}
