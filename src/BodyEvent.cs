/*
 * Base record for one tracked event, serialized as session id, local timestamp and event id; the
 * timestamp is taken at construction and the session id is left for the caller to set.
 */
using System;
using System.Runtime.Serialization;

namespace Briviro {
    [DataContract]
    public class BodyEvent {
        [DataMember(Name = "session_id")]
        public string SessionId;

        [DataMember(Name = "datetime")]
        public string Time;

        [DataMember(Name = "event_id")]
        public string EventId;

        public BodyEvent() {
            Time = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
        }

        public BodyEvent(string eventId) {
            EventId = eventId;
            Time = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
        }
    }
}
