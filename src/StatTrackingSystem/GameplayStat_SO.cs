using UnityEngine;

namespace ELLEDEX.StatTrackingSystem
{
    /// <summary>
    /// A tracked stat. The asset itself is the key under which its value is stored.
    /// </summary>
    [CreateAssetMenu(fileName = "GameplayStat_", menuName = "StatTracking/Stat")]
    public class GameplayStat_SO : ScriptableObject
    {
    }
}
