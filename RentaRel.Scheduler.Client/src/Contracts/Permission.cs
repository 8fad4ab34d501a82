namespace RentaRel.Scheduler.Contracts
{
    /// <summary>
    /// Rights to the Scheduler that a token carries.
    /// </summary>
    public enum Permission
    {
        Read,
        Write
    }
}
