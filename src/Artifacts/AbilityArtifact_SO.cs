/*
 * Holds two serialized stat assets for an artifact and exposes them read-only, with its GUID
 * inherited from the base class. The interface lets other code read the run-finished stat without
 * knowing this concrete class.
 */
using ELLEDEX.Database;
using ELLEDEX.StatTrackingSystem;
using UnityEngine;

namespace ELLEDEX.Artifacts
{
    public interface IAbilityArtifact
    {
        GameplayStat_SO FinishedDungeonRunStatSO { get; }
    }

    [CreateAssetMenu(fileName = "AbilityArtifact_", menuName = "Artifacts/Ability Artifact")]
    public class AbilityArtifact_SO : GuidScriptableObject, IAbilityArtifact
    {
        [SerializeField] private GameplayStat_SO m_collectedAmountStatSO;
        [SerializeField] private GameplayStat_SO m_finishedDungeonRunStatSO;

        public GameplayStat_SO CollectedAmountStatSO => m_collectedAmountStatSO;
        public GameplayStat_SO FinishedDungeonRunStatSO => m_finishedDungeonRunStatSO;
    }
}
