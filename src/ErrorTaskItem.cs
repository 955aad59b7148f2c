using System.Collections.Generic;
using Newtonsoft.Json;

namespace Briviro
{
    /// <summary>
    /// Posts an error report as a body with one error and no events.
    /// </summary>
    internal class ErrorTaskItem : TaskItem
    {
        /// <summary>
        /// Made once, so the cached payload keeps the report's time.
        /// </summary>
        private readonly Error _error;

        public ErrorTaskItem(string errorMessage)
        {
            _error = new Error(errorMessage);
        }

        protected override string ToJson()
        {
            return JsonConvert.SerializeObject(new Data<Body<BodyEvent>>(Launch, Header,
                new Body<BodyEvent>(_error, new List<BodyEvent>())));
        }
    }
}
