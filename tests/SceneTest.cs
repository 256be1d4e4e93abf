using System;
using System.IO;
using System.Linq;
using ELLEDEX.DungeonSystem.DungeonRoom;
using ELLEDEX.Entities;
using ELLEDEX.Entities.PossessionSystem;
using ELLEDEX.Entities.SubComponents;
using ELLEDEX.GameState;
using ELLEDEX.PlayerProgression.PlayerResources;
using ELLEDEX.SaveLoad;
using ELLEDEX.StatTrackingSystem;
using Example;
using LB_Utility.Unity.EventManager;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// Builds the example's scene for each test, enters the dungeon, and tears the scene down after.
    /// </summary>
    public abstract class SceneTest : IDisposable
    {
        protected readonly Scene m_scene = new Scene(Directory.CreateTempSubdirectory("elledex-test").FullName);
        protected StatTracker Tracker => m_scene.Tracker;
        protected PlayerEntityController Controller => m_scene.PlayerController;

        protected SceneTest()
        {
            GameStateManager.bInTutorial = false;
            Controller.ModifyResource(ResourceType.Gold, -PlayerEntityController.StaticPlayerResources.iCurrency);
            Load(GameStateManager.GameState.OnFloor);
        }

        public void Dispose()
        {
            Tracker.StopStatTracking(false, true);
            Tracker.DisposeLifetimeStats();
            m_scene.Send("OnDestroy");
        }

        protected string strSaveFile => Path.Combine(Application.persistentDataPath, "UnlockedCustomizationPieces.txt");

        protected void Load(GameStateManager.GameState _eState)
        {
            GameStateManager.eGameState = _eState;
            Tracker.DisposeLifetimeStats();
            Tracker.LoadLifetimeStats();
            if (_eState == GameStateManager.GameState.OnFloor)
            {
                ProgressionSaveData.LoadPlayerProgression();
            }
        }

        protected int Lifetime(string _strStat) => Tracker.LifeTimeStats.iGetStatValue(m_scene.GetStat(_strStat));

        protected int[] Lifetime(params string[] _arStats) => _arStats.Select(Lifetime).ToArray();

        protected Entity Get(string _strEntity) => m_scene.dictEntities[_strEntity];

        protected void Room(DungeonEncounterType _eType) => m_scene.Dungeon.EnterRoom(new DungeonRoomSlot(_eType));

        protected static void Raise<T>(T _event) where T : EntityEvent => UnityEventManager<EntityEvent>.Instance.TriggerEvent(_event);

        protected void Hit(EntityHealth.HealthType _eType, string _strEntity = "player") => m_scene.Hit(_strEntity, _eType, 5f);
    }
}
