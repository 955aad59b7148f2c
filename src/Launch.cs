/*
 * Records one app launch: the given session id and the local time the object was made, serialized
 * as "session_id" and "datetime".
 */
using System;
using System.Runtime.Serialization;

namespace Briviro
{
    [DataContract]
    public class Launch
    {
        [DataMember(Order = 0, Name = "session_id")] public string SessionId;

        [DataMember(Order = 2, Name = "datetime")] public string Time;

        public Launch(string sessionId)
        {
            SessionId = sessionId;
            Time = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
        }
    }
}
