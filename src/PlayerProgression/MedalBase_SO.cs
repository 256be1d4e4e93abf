using System;
using ELLEDEX.StatTrackingSystem;
using UnityEngine;

namespace ELLEDEX.PlayerProgression
{
    /// <summary>
    /// A medal earned for a stat's value in a run, in tiers ordered from lowest to highest.
    /// </summary>
    [CreateAssetMenu(fileName = "Medal_", menuName = "PlayerProgression/Medal")]
    public class MedalBase_SO : ScriptableObject
    {
        [SerializeField] private GameplayStat_SO m_statSO;
        [SerializeField] private MedalTierData[] m_arMedalTiers;

        /// <summary>
        /// Returns the highest tier whose required value the run's stat reaches, or null.
        /// </summary>
        public MedalTierData GetMedalTier(StatTrackingData _runStats)
        {
            int iStatValue = _runStats.iGetStatValue(m_statSO);
            MedalTierData highestTier = null;
            foreach (MedalTierData medalTier in m_arMedalTiers)
            {
                if (iStatValue >= medalTier.iRequiredStatValue)
                {
                    highestTier = medalTier;
                }
            }
            return highestTier;
        }

        /// <summary>
        /// Sums the pursuit points of this medal's tiers among the lifetime stats' earned tiers.
        /// </summary>
        public int iGetEarnedPursuitPointsForMedal()
        {
            int iPursuitPoints = 0;
            foreach (MedalTierData earnedTier in StatTracker.Instance.LifeTimeStats.liEarnedMedalTiers)
            {
                if (Array.IndexOf(m_arMedalTiers, earnedTier) >= 0)
                {
                    iPursuitPoints += earnedTier.iPursuitPoints;
                }
            }
            return iPursuitPoints;
        }
    }

    [Serializable]
    public class MedalTierData
    {
        [SerializeField] private int m_iRequiredStatValue;
        [SerializeField] private int m_iPursuitPoints;

        public int iRequiredStatValue => m_iRequiredStatValue;
        public int iPursuitPoints => m_iPursuitPoints;
    }
}
