namespace BelviLix.Plugins.Models.Pump
{
    /// <summary>
    /// Where the temporary QPD database of a product came from: New when its records still have to
    /// be written, Existing when they were copied from an existing database.
    /// </summary>
    public enum TempDatabaseDataSource
    {
        New,
        Existing
    }
}
