using System.Collections.Generic;
using Newtonsoft.Json;

namespace Briviro
{
    /// <summary>
    /// Posts events as Data&lt;Body&lt;T&gt;&gt;; each event carries the fields of its runtime type.
    /// </summary>
    internal class EventTaskItem<T> : TaskItem where T : BodyEvent
    {
        private readonly IList<T> _bodyEvents;

        public EventTaskItem(T bodyEvent) : this(new List<T> { bodyEvent })
        {
        }

        protected EventTaskItem(IList<T> bodyEvents)
        {
            _bodyEvents = bodyEvents;
        }

        protected override string ToJson()
        {
            return JsonConvert.SerializeObject(new Data<Body<T>>(Launch, Header, new Body<T>(_bodyEvents)));
        }
    }
}
