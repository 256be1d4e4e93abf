using ELLEDEX.Database;
using ELLEDEX.StatTrackingSystem;
using UnityEngine;

namespace ELLEDEX.Entities
{
    public static class EntityDataEnums
    {
        public enum Affiliation
        {
            Ally,
            Enemy
        }
    }

    [CreateAssetMenu(fileName = "EntityDataSheet_", menuName = "Entities/Data Sheet")]
    public class EntityDataSheet : GuidScriptableObject
    {
        [SerializeField] private EntityDataEnums.Affiliation m_eAffiliation;
        [SerializeField] private GameplayStat_SO m_uniquelyEncounteredInDungeonStatSO;
        [SerializeField] private GameplayStat_SO m_destroyedInDungeonStatSO;

        public EntityDataEnums.Affiliation eAffiliation => m_eAffiliation;
        public GameplayStat_SO UniquelyEncounteredInDungeonStatSO => m_uniquelyEncounteredInDungeonStatSO;
        public GameplayStat_SO DestroyedInDungeonStatSO => m_destroyedInDungeonStatSO;
    }
}
