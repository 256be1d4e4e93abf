namespace ELLEDEX.DungeonSystem.DungeonRoom
{
    public enum DungeonEncounterType
    {
        Combat,
        Challenge
    }

    /// <summary>
    /// A room's place in the floor layout.
    /// </summary>
    public class DungeonRoomSlot
    {
        public readonly DungeonEncounterType eEncounterType;

        public DungeonRoomSlot(DungeonEncounterType _eEncounterType)
        {
            eEncounterType = _eEncounterType;
        }
    }

    /// <summary>
    /// The room the player is in.
    /// </summary>
    public class RuntimeRoomData
    {
        public readonly DungeonRoomSlot m_slot;

        public RuntimeRoomData(DungeonRoomSlot _slot)
        {
            m_slot = _slot;
        }
    }
}
