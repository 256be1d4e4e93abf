/*
 * A drop asset that always reports the Artifact drop type and carries the artifact asset it gives,
 * set in its serialized field.
 */
using ELLEDEX.Artifacts;
using UnityEngine;

namespace ELLEDEX.DropFramework
{
    [CreateAssetMenu(fileName = "ArtifactDrop_", menuName = "DropFramework/Artifact Drop")]
    public class ArtifactDrop : DropBase
    {
        [SerializeField] private AbilityArtifact_SO m_selectedArtifactData;

        public override DropEntry.DropType eDropType => DropEntry.DropType.Artifact;
        public AbilityArtifact_SO SelectedArtifactData => m_selectedArtifactData;
    }
}
