/*
 * A consumable asset with a GUID from its base class and one serialized stat reference, exposed
 * read-only.
 */
using ELLEDEX.Database;
using ELLEDEX.StatTrackingSystem;
using UnityEngine;

namespace ELLEDEX.DropFramework
{
    [CreateAssetMenu(fileName = "Consumable_", menuName = "DropFramework/Consumable")]
    public class Consumable_SO : GuidScriptableObject
    {
        [SerializeField] private GameplayStat_SO m_uniquelyPickedUpInDungeonStatSO;

        public GameplayStat_SO UniquelyPickedUpInDungeonStatSO => m_uniquelyPickedUpInDungeonStatSO;
    }
}
