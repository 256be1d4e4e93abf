using System;
using ELLEDEX.Entities;
using UnityEngine;

namespace ELLEDEX.EntityAbilities
{
    /// <summary>
    /// Runs the abilities of the entity it sits on.
    /// </summary>
    public class EntityAbilityHandler : MonoBehaviour
    {
        public static event Action<AbilityBase, Entity> s_abilityFinishedStatTrackingEvent;

        public void OnAbilityFinished(AbilityBase _ability)
        {
            s_abilityFinishedStatTrackingEvent?.Invoke(_ability, gameObject.GetComponent<Entity>());
        }
    }
}
