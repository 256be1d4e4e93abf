using System.Collections.Generic;
using UnityEngine;

namespace ELLEDEX.Entities.SubComponents
{
    public static class EntityHealth
    {
        public enum HealthType
        {
            Health,
            Shield
        }
    }

    /// <summary>
    /// An effect group on the entity and the ability it came from.
    /// </summary>
    public class EffectGroupRemovalData
    {
        public ScriptableObject OriginatedAbility { get; }

        public EffectGroupRemovalData(ScriptableObject _originatedAbility)
        {
            OriginatedAbility = _originatedAbility;
        }
    }

    /// <summary>
    /// The effects on an entity, in the order they will be removed.
    /// </summary>
    public class EntityEffectHandler : MonoBehaviour
    {
        public List<EffectGroupRemovalData> liEffectGroupRemovalTimeline { get; } = new List<EffectGroupRemovalData>();
    }
}
