/*
 * Payload body of an upload: a list of events of one event type plus an error list that starts
 * empty, to which the second constructor adds one error.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Briviro
{
    [DataContract]
    public class Body<T>
        where T:BodyEvent
    {
        [DataMember(Name = "error")]
        public IList<Error> Errors = new List<Error>();

        [DataMember(Name = "event")]
        public IList<T> Events;

        public Body(IList<T> events)
        {
            Events = events;
        }

        public Body(Error error, IList<T> events)
        {
            Errors.Add(error);
            Events = events;
        }
    }
}
