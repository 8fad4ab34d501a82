namespace RentaRel.Framework.Serialization.PlugIns.Repository
{
    /// <summary>
    /// Allows to determine how many times any subscription method "GetRun" is invoked at single activity.
    /// </summary>
    public enum RunTimePlugInInstantiationMode
    {
        /// <summary>
        /// "GetRun" method is invoked at most once per single "Deserialize/ReserializerProvider{TContext,TWriter} at single activity.
        /// </summary>
        PerActivity = 0,
        
        /// <summary>
        /// "GetRun" method is invoked once per single "Deserialize/ReserializerProvider{TContext,TWriter}.
        /// </summary>
        Singleton
    }
}
