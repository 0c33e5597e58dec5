// Stand-in for the SmartFox 2X client API (Sfs2X.Requests): requests the SmartFox object can Send.
// Each request turns itself into one protocol line (see Protocol.cs).
using System.Collections.Generic;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using Sfs2X.Util;

namespace Sfs2X.Requests
{
    public interface IRequest { }

    public abstract class BaseRequest : IRequest
    {
        internal abstract string[] Fields();
    }

    public class LoginRequest : BaseRequest
    {
        readonly string userName, password, zoneName;
        public LoginRequest(string userName, string password, string zoneName)
        {
            this.userName = userName; this.password = password; this.zoneName = zoneName;
        }
        internal override string[] Fields() { return new[] { "LOGIN", userName, password, zoneName }; }
    }

    public class JoinRoomRequest : BaseRequest
    {
        // The game joins rooms by their names.
        readonly string name;
        /// <summary>
        /// A numeric room id throws InvalidCastException here; SmartFox's JoinRoomRequest also
        /// takes an id.
        /// </summary>
        public JoinRoomRequest(object idOrName) { name = (string)idOrName; }
        internal override string[] Fields() { return new[] { "JOIN", name }; }
    }

    public class LeaveRoomRequest : BaseRequest
    {
        readonly Room room;
        public LeaveRoomRequest() { }
        public LeaveRoomRequest(Room room) { this.room = room; }
        internal override string[] Fields() { return new[] { "LEAVE", Protocol.Str(room == null ? -1 : room.Id) }; }
    }

    public class RoomSettings
    {
        public RoomSettings(string name) { Name = name; MaxUsers = 10; }
        public string Name;
        public short MaxUsers { get; set; }
    }

    public class CreateRoomRequest : BaseRequest
    {
        readonly RoomSettings settings;
        readonly bool autoJoin;
        public CreateRoomRequest(RoomSettings settings, bool autoJoin) { this.settings = settings; this.autoJoin = autoJoin; }
        internal override string[] Fields()
        {
            return new[] { "CREATE", settings.Name, Protocol.Str(settings.MaxUsers), autoJoin ? "1" : "0" };
        }
    }

    public class PrivateMessageRequest : BaseRequest
    {
        readonly string message;
        readonly int recipientId;
        public PrivateMessageRequest(string message, int recipientId) { this.message = message; this.recipientId = recipientId; }
        internal override string[] Fields() { return new[] { "PM", Protocol.Str(recipientId), message }; }
    }

    public class ObjectMessageRequest : BaseRequest
    {
        readonly ISFSObject obj;
        public ObjectMessageRequest(ISFSObject obj) { this.obj = obj; }
        internal override string[] Fields()
        {
            List<string> fields = new List<string> { "OBJ" };
            SFSObject sfsObj = obj as SFSObject;
            if (sfsObj != null) sfsObj.Encode(fields);
            return fields.ToArray();
        }
    }
}
