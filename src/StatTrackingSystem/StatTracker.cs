using System;
using LB_Utility.Singletons;

namespace ELLEDEX.StatTrackingSystem
{
    /// <summary>
    /// Holds the lifetime stats and the stats of the running run, and tells listeners when a run
    /// starts, pauses or stops.
    /// </summary>
    public class StatTracker : Singleton<StatTracker>
    {
        public event Action<StatTrackingData, bool> OnStatTrackingStarted;
        public event Action<StatTrackingData, bool> OnStatTrackingPaused;
        public event Action<StatTrackingData, bool> OnStatTrackingStopped;
        public event Action<StatTrackingData> OnLifetimeStatsLoaded;
        public event Action OnLifetimeStatsDisposed;
        /// <summary>
        /// Raised with the lifetime stats after a run was added into them.
        /// </summary>
        public event Action<StatTrackingData> OnRuntimeDataUpdated;

        private StatTrackingData m_runtimeStats;
        private bool m_bPaused;

        public StatTrackingData LifeTimeStats { get; private set; }

        public void LoadLifetimeStats()
        {
            LifeTimeStats ??= new StatTrackingData();
            OnLifetimeStatsLoaded?.Invoke(LifeTimeStats);
        }

        public void DisposeLifetimeStats()
        {
            OnLifetimeStatsDisposed?.Invoke();
        }

        /// <summary>
        /// Starts a new run, or resumes the paused one.
        /// </summary>
        public void StartStatTracking()
        {
            if (m_runtimeStats != null && !m_bPaused)
            {
                return;
            }
            m_runtimeStats ??= new StatTrackingData();
            m_bPaused = false;
            OnStatTrackingStarted?.Invoke(m_runtimeStats, false);
        }

        public void PauseStatTracking()
        {
            if (m_runtimeStats == null || m_bPaused)
            {
                return;
            }
            m_bPaused = true;
            OnStatTrackingPaused?.Invoke(m_runtimeStats, false);
        }

        /// <summary>
        /// Ends the run. Listeners see it while it is still current; unless discarded it is then
        /// added into the lifetime stats.
        /// </summary>
        public void StopStatTracking(bool _bRunSuccessful, bool _bDiscardStats)
        {
            if (m_runtimeStats == null)
            {
                return;
            }
            StatTrackingData runStats = m_runtimeStats;
            m_bPaused = false;
            runStats.m_bRunSuccessful = _bRunSuccessful;
            OnStatTrackingStopped?.Invoke(runStats, _bDiscardStats);
            m_runtimeStats = null;

            if (!_bDiscardStats)
            {
                LifeTimeStats ??= new StatTrackingData();
                LifeTimeStats.AddRunStats(runStats);
                OnRuntimeDataUpdated?.Invoke(LifeTimeStats);
            }
        }

        /// <summary>
        /// Adds to the stat of the running run, or to the lifetime stats when no run is running.
        /// </summary>
        public void ModifyStat(GameplayStat_SO _statSO, int _iAmount)
        {
            (m_runtimeStats != null && !m_bPaused ? m_runtimeStats : LifeTimeStats)?.ModifyStat(_statSO, _iAmount);
        }

        public void CheatInvokeRuntimeDataUpdatedEvent()
        {
            OnRuntimeDataUpdated?.Invoke(LifeTimeStats);
        }
    }
}
