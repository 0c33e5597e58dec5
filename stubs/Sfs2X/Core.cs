// Stand-in for the SmartFox 2X client API (Sfs2X.Core): events and the listener delegate.
using System.Collections;
using System.Collections.Generic;

namespace Sfs2X.Core
{
    public delegate void EventListenerDelegate(BaseEvent evt);

    public class BaseEvent
    {
        public BaseEvent(string type, IDictionary args)
        {
            Type = type;
            Params = args ?? new Dictionary<string, object>();
        }

        public string Type { get; private set; }
        public IDictionary Params { get; private set; }
    }

    public class SFSEvent : BaseEvent
    {
        /// <summary>
        /// Only the ten event types ConnectionManager listens for are defined; SmartFox's SFSEvent
        /// has many more.
        /// </summary>
        public const string CONNECTION = "connection";
        public const string CONNECTION_LOST = "connectionLost";
        public const string LOGIN = "login";
        public const string LOGIN_ERROR = "loginError";
        public const string ROOM_JOIN = "roomJoin";
        public const string ROOM_JOIN_ERROR = "roomJoinError";
        public const string USER_ENTER_ROOM = "userEnterRoom";
        public const string USER_EXIT_ROOM = "userExitRoom";
        public const string PRIVATE_MESSAGE = "privateMessage";
        public const string OBJECT_MESSAGE = "objectMessage";

        public SFSEvent(string type, IDictionary args) : base(type, args) { }
    }
}
