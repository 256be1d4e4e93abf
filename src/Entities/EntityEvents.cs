using ELLEDEX.Entities.SubComponents;

namespace ELLEDEX.Entities
{
    public class EntityEvent
    {
        public Entity m_entitySender;
    }

    public class EntityDestroyedEvent : EntityEvent
    {
        public EntityDestroyData m_destroyData;
    }

    public class EntityDestroyData
    {
        public enum DestroyReason
        {
            Defeat,
            SoulDefeat,
            Despawn
        }

        public DestroyReason m_eDestroyReason;
    }

    public struct DamageTakenOfType
    {
        public EntityHealth.HealthType m_eHealthType;
        public float m_fDamage;
    }

    public class EntityTakeDamageEvent : EntityEvent
    {
        public DamageTakenOfType[] m_arDamageTakenOfType;

        /// <summary>
        /// Sums the damage taken to the health type.
        /// </summary>
        public float fGetDamageToHealthType(EntityHealth.HealthType _eHealthType)
        {
            float fDamage = 0f;
            foreach (DamageTakenOfType damageTaken in m_arDamageTakenOfType)
            {
                if (damageTaken.m_eHealthType == _eHealthType)
                {
                    fDamage += damageTaken.m_fDamage;
                }
            }
            return fDamage;
        }
    }

    public class EntityHitpointModifiedEvent : EntityEvent
    {
        public float m_fActualModifyAmount;
    }

    public class EntityGainedShieldEvent : EntityEvent
    {
        public float m_fShieldAmountGained;
    }
}
