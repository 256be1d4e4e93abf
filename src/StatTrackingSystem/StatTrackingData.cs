using System;
using System.Collections.Generic;
using ELLEDEX.PlayerProgression;

namespace ELLEDEX.StatTrackingSystem
{
    /// <summary>
    /// The stat values and earned medal tiers of one run, or of the player's lifetime.
    /// </summary>
    [Serializable]
    public class StatTrackingData
    {
        private readonly Dictionary<GameplayStat_SO, int> m_dictStatValues = new Dictionary<GameplayStat_SO, int>();
        private readonly List<MedalTierData> m_liEarnedMedalTiers = new List<MedalTierData>();

        public HashSet<string> m_hashUniqueArtifactsFound = new HashSet<string>();
        public HashSet<string> m_hashUniqueDefeatSpells = new HashSet<string>();
        public bool m_bRunSuccessful;

        public IReadOnlyList<MedalTierData> liEarnedMedalTiers => m_liEarnedMedalTiers;

        public int iGetStatValue(GameplayStat_SO _statSO)
        {
            return _statSO != null && m_dictStatValues.TryGetValue(_statSO, out int iValue) ? iValue : 0;
        }

        /// <summary>
        /// Adds the amount to the stat. A null stat is ignored, since callers pass stats that may be unset.
        /// </summary>
        public void ModifyStat(GameplayStat_SO _statSO, int _iAmount)
        {
            if (_statSO == null)
            {
                return;
            }
            m_dictStatValues[_statSO] = iGetStatValue(_statSO) + _iAmount;
        }

        public void AddEarnedMedalTier(MedalTierData _medalTierData)
        {
            m_liEarnedMedalTiers.Add(_medalTierData);
        }

        /// <summary>
        /// Sorts the earned tiers by pursuit points, most first.
        /// </summary>
        public void SortEarnedMedalList()
        {
            m_liEarnedMedalTiers.Sort((_a, _b) => _b.iPursuitPoints.CompareTo(_a.iPursuitPoints));
        }

        /// <summary>
        /// Adds a finished run's stat values and earned tiers into this data.
        /// </summary>
        public void AddRunStats(StatTrackingData _runStats)
        {
            foreach (KeyValuePair<GameplayStat_SO, int> statValue in _runStats.m_dictStatValues)
            {
                ModifyStat(statValue.Key, statValue.Value);
            }
            m_liEarnedMedalTiers.AddRange(_runStats.m_liEarnedMedalTiers);
        }
    }
}
