namespace Briviro
{
    /// <summary>
    /// BODY 事件
    /// </summary>
    public interface IEventGroup
    {
        /// <summary>
        /// Number of events currently held; Clear should bring it to zero.
        /// </summary>
        int Count { get; }
        void Add(BodyEvent bodyEvent);
        void Clear();
    }
}
