using System.IO;

namespace Briviro
{
    /// <summary>
    /// Posts a cache file of an earlier run as it is and deletes it after a successful send; it has
    /// no CacheFolder, the file being the cache already.
    /// </summary>
    internal class CacheDataTaskItem : TaskItem
    {
        private readonly string _file;

        public CacheDataTaskItem(string file)
        {
            _file = file;
            Successed += (s, e) => File.Delete(_file);
        }

        protected override string ToJson()
        {
            return File.ReadAllText(_file);
        }
    }
}
