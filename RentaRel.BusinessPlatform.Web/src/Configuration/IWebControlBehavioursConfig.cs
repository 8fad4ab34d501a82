namespace RentaRel.BusinessPlatform.Web.Configuration
{
    /// <summary>
    /// How the site's controls behave on the client (section WebControlBehavioursConfig).
    /// </summary>
    public interface IWebControlBehavioursConfig
    {
        /// <summary>
        /// Animation duration in milliseconds.
        /// </summary>
        int AnimationDuration { get; }

        /// <summary>
        /// Milliseconds a clicked button stays disabled; null or zero: not disabled.
        /// </summary>
        int? ButtonsDisableTime { get; }
    }
}
