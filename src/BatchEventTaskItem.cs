using System.Collections.Generic;

namespace Briviro
{
    /// <summary>
    /// Posts a batch of events of any event type in one payload.
    /// </summary>
    internal class BatchEventTaskItem : EventTaskItem<BodyEvent>
    {
        public BatchEventTaskItem(List<BodyEvent> bodyEvents) : base(bodyEvents)
        {
        }
    }
}
