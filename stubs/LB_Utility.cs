// Stand-in for LB_Utility, the studio's utility library, which is not to be had: only the members
// the game's scripts call.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace LB_Utility.Extensions
{
    public static class Extensions
    {
        /// <summary>True when every bit of the flag is set in the value.</summary>
        public static bool bHasFlag(this int _iValue, int _iFlag) => (_iValue & _iFlag) == _iFlag;
    }
}

namespace LB_Utility.Singletons
{
    /// <summary>A MonoBehaviour of which one lives at a time, reached through Instance.</summary>
    public abstract class Singleton<T> : MonoBehaviour where T : Singleton<T>
    {
        public static T Instance { get; private set; }

        protected virtual void Awake() => Instance = (T)this;

        protected virtual void OnDestroy()
        {
            if (Instance == this)
            {
                Instance = null;
            }
        }
    }
}

namespace LB_Utility.Unity.EventManager
{
    /// <summary>Listeners by event type, for every event derived from TBase.</summary>
    public class UnityEventManager<TBase> where TBase : class
    {
        public static UnityEventManager<TBase> Instance { get; } = new UnityEventManager<TBase>();

        private readonly Dictionary<Type, Delegate> m_dictListeners = new Dictionary<Type, Delegate>();

        public void AddListener<T>(Action<T> _listener) where T : TBase
        {
            m_dictListeners.TryGetValue(typeof(T), out Delegate listeners);
            m_dictListeners[typeof(T)] = Delegate.Combine(listeners, _listener);
        }

        public void RemoveListener<T>(Action<T> _listener) where T : TBase
        {
            if (m_dictListeners.TryGetValue(typeof(T), out Delegate listeners))
            {
                m_dictListeners[typeof(T)] = Delegate.Remove(listeners, _listener);
            }
        }

        public void TriggerEvent<T>(T _event) where T : TBase
        {
            if (m_dictListeners.TryGetValue(typeof(T), out Delegate listeners))
            {
                (listeners as Action<T>)?.Invoke(_event);
            }
        }
    }
}

namespace LB_Utility.Unity.Math
{
    /// <summary>A clock of game time, moved on by the seconds it is given.</summary>
    public class GameClock
    {
        public TimeSpan Elapsed { get; private set; }

        public int iTotalSeconds() => (int)Elapsed.TotalSeconds;

        public void Restart() => Elapsed = TimeSpan.Zero;

        public void Advance(float _fSeconds) => Elapsed += TimeSpan.FromSeconds(_fSeconds);
    }
}
