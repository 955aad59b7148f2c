/*
 * Event that adds one string value, serialized as "event_value", to the base event's id and
 * timestamp.
 */
using System.Runtime.Serialization;

namespace Briviro {
    [DataContract]
    public class BodyEventWithValue : BodyEvent {
        [DataMember(Name = "event_value")]
        public string EventValue;

        public BodyEventWithValue(string eventId, string eventValue) : base(eventId) {
            EventValue = eventValue;
        }
    }
}
