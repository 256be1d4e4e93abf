/*
 * A drop asset that always reports the Consumable drop type and carries the consumable asset it
 * gives.
 */
using UnityEngine;

namespace ELLEDEX.DropFramework
{
    [CreateAssetMenu(fileName = "ConsumableDrop_", menuName = "DropFramework/Consumable Drop")]
    public class ConsumableDrop : DropBase
    {
        [SerializeField] private Consumable_SO m_consumable;

        public override DropEntry.DropType eDropType => DropEntry.DropType.Consumable;
        public Consumable_SO Consumable => m_consumable;
    }
}
