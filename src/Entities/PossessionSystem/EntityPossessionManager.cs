using LB_Utility.Singletons;
using UnityEngine;

namespace ELLEDEX.Entities.PossessionSystem
{
    /// <summary>
    /// Holds the controller of each player, by player id.
    /// </summary>
    public class EntityPossessionManager : Singleton<EntityPossessionManager>
    {
        [SerializeField] private PlayerEntityController[] m_arPlayerControllers;

        public PlayerEntityController GetPlayerController(int _iPlayerId) => m_arPlayerControllers[_iPlayerId];
    }
}
