using ELLEDEX.Database;
using ELLEDEX.StatTrackingSystem;
using UnityEngine;

namespace ELLEDEX.EntityAbilities
{
    [CreateAssetMenu(fileName = "Ability_", menuName = "EntityAbilities/Ability")]
    public class AbilityBase : GuidScriptableObject
    {
        [SerializeField] private GameplayStat_SO m_spellUsedStatSO;
        [SerializeField] private GameplayStat_SO m_defeatEnemyStatSO;
        [SerializeField] private bool m_bIncludeInPlayerSpellStatTracking = true;

        public GameplayStat_SO SpellUsedStatSO => m_spellUsedStatSO;
        public GameplayStat_SO DefeatEnemyStatSO => m_defeatEnemyStatSO;
        public bool bIncludeInPlayerSpellStatTracking => m_bIncludeInPlayerSpellStatTracking;
    }
}
