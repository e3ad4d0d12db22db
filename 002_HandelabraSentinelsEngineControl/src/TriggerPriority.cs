namespace Handelabra.Sentinels.Engine.Controller
{
    /// <summary>
    /// A sorting mechanism to order triggers as they are fired by a particular action.
    /// </summary>
    public enum TriggerPriority
    {
        /// <summary>
        /// A high priority.
        /// </summary>
        High,
        /// <summary>
        /// A medium priority.
        /// </summary>
        Medium,
        /// <summary>
        /// A low priority.
        /// </summary>
        Low
    }
}
