using System;
using System.Collections.Generic;
using ELLEDEX.Artifacts;
using ELLEDEX.PlayerProgression.PlayerResources;
using UnityEngine;

namespace ELLEDEX.Entities.PossessionSystem
{
    /// <summary>
    /// The artifacts a player carries: the active ones and the imprinted one.
    /// </summary>
    [Serializable]
    public class PlayerArtifactData
    {
        public List<IAbilityArtifact> m_liActiveArtifacts = new List<IAbilityArtifact>();

        public IAbilityArtifact ImprintedArtifact { get; set; }
    }

    public class PlayerEntityController : MonoBehaviour
    {
        public static event Action<PlayerResourceModifiedEvent> OnPlayerResourceModified;

        public static PlayerResourceData StaticPlayerResources { get; } = new PlayerResourceData();

        [SerializeField] private PlayerArtifactData m_playerArtifactData = new PlayerArtifactData();

        public PlayerArtifactData PlayerArtifactData => m_playerArtifactData;

        /// <summary>
        /// Changes a resource by the amount; gold changes the gold held.
        /// </summary>
        public void ModifyResource(ResourceType _eResourceType, int _iAmount)
        {
            if (_eResourceType == ResourceType.Gold)
            {
                StaticPlayerResources.iCurrency += _iAmount;
            }
            OnPlayerResourceModified?.Invoke(new PlayerResourceModifiedEvent { m_eResourceType = _eResourceType, m_iAmountChanged = _iAmount });
        }
    }
}
