/*
 * Event that carries a string-to-string map, serialized under the same "event_value" key that the
 * single-value event uses for its string.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Briviro {
    [DataContract]
    public class BodyEventWithParams : BodyEvent {
        [DataMember(Name = "event_value")]
        public IDictionary<string, string> EventParams;

        public BodyEventWithParams(string eventId, IDictionary<string, string> eventParams) : base(eventId) {
            EventParams = eventParams;
        }
    }
}
