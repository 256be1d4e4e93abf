using UnityEngine;

namespace ELLEDEX.Encounter
{
    public class EncounterEvent
    {
    }

    public class EncounterCompletedEvent : EncounterEvent
    {
        public Encounter m_encounter;
    }

    /// <summary>
    /// A task in a dungeon room: a fight, a challenge or a secret.
    /// </summary>
    public class Encounter : MonoBehaviour
    {
        public enum EncounterType
        {
            Combat,
            Challenge,
            Secret
        }

        [SerializeField] private EncounterType m_eEncounterType;

        public EncounterType eEncounterType => m_eEncounterType;
    }
}
