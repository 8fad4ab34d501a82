namespace History
{
    /// <summary>
    /// IHistoryEntity
    /// </summary>
    public interface IHistoryEntity
    {
        /// <summary>
        /// identifier of history entity
        /// </summary>
        int Id { get; }
    }
}
