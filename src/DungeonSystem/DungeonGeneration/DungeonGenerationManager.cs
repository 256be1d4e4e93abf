using System;
using ELLEDEX.DungeonSystem.DungeonRoom;
using LB_Utility.Singletons;
using LB_Utility.Unity.Math;
using UnityEngine;

namespace ELLEDEX.DungeonSystem.DungeonGeneration
{
    /// <summary>
    /// Runs the floors of a dungeon and its game-time clock.
    /// </summary>
    public class DungeonGenerationManager : Singleton<DungeonGenerationManager>
    {
        public static event Action OnDungeonFloorStarted;
        /// <summary>
        /// Raised with whether a next floor follows.
        /// </summary>
        public static event Action<bool> OnDungeonFloorFinished;

        public static GameClock DungeonClock { get; } = new GameClock();

        public DungeonFloorData FloorData { get; private set; }
        public RuntimeRoomData CurrentRoomRuntimeData { get; private set; }

        /// <summary>
        /// Starts a floor; the first floor (index 0) of a dungeon restarts the clock.
        /// </summary>
        public void StartFloor(DungeonFloorData _floorData, int _iFloorIndex)
        {
            if (_iFloorIndex == 0)
            {
                DungeonClock.Restart();
            }
            FloorData = _floorData;
            CurrentRoomRuntimeData = null;
            OnDungeonFloorStarted?.Invoke();
        }

        public void EnterRoom(DungeonRoomSlot _roomSlot)
        {
            CurrentRoomRuntimeData = new RuntimeRoomData(_roomSlot);
        }

        public void FinishFloor(bool _bHasNextFloor)
        {
            OnDungeonFloorFinished?.Invoke(_bHasNextFloor);
        }

        void Update()
        {
            DungeonClock.Advance(Time.deltaTime);
        }
    }
}
