namespace ELLEDEX.PlayerProgression.PlayerResources
{
    public enum ResourceType
    {
        Experience,
        Gold,
        Credits
    }

    public class PlayerResourceModifiedEvent
    {
        public ResourceType m_eResourceType;
        public int m_iAmountChanged;
    }

    /// <summary>
    /// The resources the player holds.
    /// </summary>
    public class PlayerResourceData
    {
        /// <summary>
        /// Gold held.
        /// </summary>
        public int iCurrency { get; internal set; }
    }
}
