/*
 * A floor asset that lists stat changes, each pairing a stat asset with an integer amount, such as
 * "floorsEntered" with 1.
 */
using System;
using ELLEDEX.StatTrackingSystem;
using UnityEngine;

namespace ELLEDEX.DungeonSystem.DungeonGeneration
{
    /// <summary>
    /// Serializable lets each pair appear as an entry of the floor's array in the inspector and in
    /// saved assets.
    /// </summary>
    [Serializable]
    public class DungeonFloorStatData
    {
        [SerializeField] private GameplayStat_SO m_statSO;
        [SerializeField] private int m_iModifyBy;

        public GameplayStat_SO StatSO => m_statSO;
        public int iModifyBy => m_iModifyBy;
    }

    [CreateAssetMenu(fileName = "DungeonFloor_", menuName = "DungeonSystem/Floor")]
    public class DungeonFloorData : ScriptableObject
    {
        /// <summary>
        /// Filled in the inspector; the property returns this same array without copying it.
        /// </summary>
        [SerializeField] private DungeonFloorStatData[] m_arModifyStatsOnEnter;

        /// <summary>
        /// Stats changed when the player enters the floor.
        /// </summary>
        public DungeonFloorStatData[] arModifyStatsOnEnter => m_arModifyStatsOnEnter;
    }
}
