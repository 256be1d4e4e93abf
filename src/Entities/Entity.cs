using System;
using UnityEngine;

namespace ELLEDEX.Entities
{
    /// <summary>
    /// A creature in the dungeon: the player or a foe. A player id of 0 or more marks a player.
    /// </summary>
    public class Entity : MonoBehaviour
    {
        public static event Action<EntityDataSheet> OnEntityEncounteredInDungeon;

        [SerializeField] private EntityDataSheet m_dataSheet;
        [SerializeField] private int m_iPlayerId = -1;

        public EntityDataSheet DataSheet => m_dataSheet;
        public bool bIsPlayerEntity => m_iPlayerId >= 0;
        public int iPlayerId => m_iPlayerId;

        public EntityDataEnums.Affiliation eGetAffiliation() => m_dataSheet.eAffiliation;

        public T SubComponent<T>() where T : Component => gameObject.GetComponent<T>();

        /// <summary>
        /// Called when the player meets this entity in the dungeon.
        /// </summary>
        public void OnEncounteredInDungeon()
        {
            OnEntityEncounteredInDungeon?.Invoke(m_dataSheet);
        }
    }
}
