/*
 * Turns game events into run statistics and pursuit progress. It follows the StatTracker's
 * lifecycle callbacks. While a run is tracked, it subscribes to drop, encounter, entity and
 * dungeon-floor events and adds to GameplayStat_SO counters in the current StatTrackingData.
 * Loading lifetime stats loads pursuit levels and, outside the menu, adds spell and resource
 * handlers that stay subscribed until lifetime stats are disposed. When tracking stops without
 * discarding, it adds dungeon time, remaining gold and earned medal tiers, and passes those tiers
 * to per-pursuit runtime data. Per-run GUID sets keep artifacts, consumables and entities from
 * being counted twice; a pause keeps them, and only a full stop clears them.
 */
using ELLEDEX.Encounter;
using ELLEDEX.Entities;
using ELLEDEX.Entities.PossessionSystem;
using ELLEDEX.Entities.SubComponents;
using ELLEDEX.EntityAbilities;
using ELLEDEX.StatTrackingSystem;
using ELLEDEX.GameState;
using System;
using ELLEDEX.Artifacts;
using System.Collections.Generic;
using ELLEDEX.Database;
using ELLEDEX.DropFramework;
using ELLEDEX.DungeonSystem.DungeonGeneration;
using ELLEDEX.DungeonSystem.DungeonRoom;
using ELLEDEX.PlayerProgression;
using ELLEDEX.PlayerProgression.PlayerResources;
using LB_Utility.Singletons;
using LB_Utility.Unity.EventManager;
using LB_Utility.Unity.Math;
using ELLEDEX.SaveLoad;
using UnityEngine;

namespace ELLEDEX.StatTrackingSystem.EventListener
{
	public class StatTrackingEventListener : MonoBehaviour
	{
		/// <summary>
		/// Incremented once for every damage event on a player entity, whether or not health was
		/// reduced.
		/// </summary>
		[SerializeField] private GameplayStat_SO m_playerHitStatSO;
        [SerializeField] private GameplayStat_SO m_foesDefeatedStatSO;
        [SerializeField] private GameplayStat_SO m_uniqueSpellsDefeatStatSO;

        [SerializeField] private GameplayStat_SO m_floorCompletionWithoutTakingDamageStatSO;
        /// <summary>
        /// Set by OnEntityTakeDamage when health damage is above zero, then read and reset by
        /// OnDungeonFloorFinished. StopCombatStatTracking also resets it on pause and stop.
        /// </summary>
        private bool m_bPlayerTookHealthDamageInFloor;
        
        [SerializeField] private GameplayStat_SO m_uniqueArtifactsFoundStatSO;
        [SerializeField] private GameplayStat_SO m_secretsSolvedStatSO;
        
        [SerializeField] private GameplayStat_SO m_totalTimeInDungeonStatSO;
        [SerializeField] private GameplayStat_SO m_dungeonClearTimeStatSO;
        [SerializeField] private GameplayStat_SO m_challengeEncountersCompletedStatSO;
        [SerializeField] private GameplayStat_SO m_floorsQuickCompletionStatSO;
        /// <summary>
        /// Dungeon clock elapsed time at the previous floor finish. It starts at zero, so the first
        /// floor is measured from the clock's start, and it is reset only on a full stop.
        /// </summary>
        private TimeSpan m_lastFloorCompletionTime;
        /// <summary>
        /// Scratch set for a single TrackDefeatSpells call, emptied at its end. It limits each
        /// ability's DefeatEnemyStatSO to one increment per destroyed entity.
        /// </summary>
        private static readonly HashSet<string> s_hashDefeatEnemySpellCache = new HashSet<string>();
		
		/// <summary>
		/// These sets are created lazily on first use and set to null on a full stop, so the next
		/// run starts empty. A pause keeps them.
		/// </summary>
		private HashSet<string> m_hashUniquePickedUpArtifacts = null;
		private HashSet<string> m_hashUniquePickedUpConsumables = null;
		private HashSet<string> m_hashUniqueEncounteredEntities = null;

        [SerializeField] private GameplayStat_SO m_totalPursuitPointsEarnedStatSO;
        [SerializeField] private GameplayPursuit_SO[] m_arGameplayPursuits;
        /// <summary>
        /// Matches m_arGameplayPursuits by index. A slot stays null when its pursuit or that
        /// pursuit's medal is missing, which is why loops over it use null checks.
        /// </summary>
        private RuntimePursuitData[] m_arRuntimePursuitData;
        /// <summary>
        /// Runtime data for all Pursuits the player can earn.
        /// </summary>
        public RuntimePursuitData[] arRuntimePursuitData => m_arRuntimePursuitData;
        /// <summary>
        /// List of Pursuits which progressed after a run.
        /// </summary>
        public static List<PursuitProgressionData> liProgressedPursuits { get; private set; }
        /// <summary>
        /// Maps a medal to its pursuit's runtime data. If two pursuits share a medal, the later one
        /// in the array replaces the earlier entry.
        /// </summary>
        private Dictionary<MedalBase_SO, RuntimePursuitData> m_dictMedalPursuitDataMap;
        /// <summary>
        /// Every medal here is evaluated at run end. A medal with no entry in the pursuit map still
        /// has its tier recorded but adds no pursuit points.
        /// </summary>
        [SerializeField] private MedalBase_SO[] m_arMedals;

        [SerializeField] private GameplayStat_SO m_experienceGainedStatSO;
        [SerializeField] private GameplayStat_SO m_creditGainedStatSO;
        [SerializeField] private GameplayStat_SO m_goldSpentStatSO;
        [SerializeField] private GameplayStat_SO m_goldLostStatSO;
        [SerializeField] private GameplayStat_SO m_healthGainedStatSO;
        [SerializeField] private GameplayStat_SO m_shieldHealthGainedStatSO;

        [SerializeField] private StatTracker m_statTracker;
        /// <summary>
        /// Non-null only from tracking started to tracking stopped, and kept through a pause. Most
        /// run handlers write here directly.
        /// </summary>
        private StatTrackingData m_runtimeStats;

        /// <summary>
        /// Instance is set before the tracker subscriptions. Pursuit data is built here, so the
        /// array exists before any lifetime-stats callback calls LoadPursuitLevels.
        /// </summary>
        void Awake()
        {
        	Instance = this;

            m_statTracker.OnStatTrackingStarted += OnStatTrackingStarted;
            m_statTracker.OnStatTrackingPaused += OnStatTrackingPaused;
            m_statTracker.OnStatTrackingStopped += OnStatTrackingStopped;

            m_statTracker.OnLifetimeStatsLoaded += OnLifetimeStatsLoaded;
            m_statTracker.OnLifetimeStatsDisposed += OnLifetimeStatsDisposed;

            InitializePursuitData();
        }

        /// <summary>
        /// Run listeners are removed with the paused flag set, so destruction applies no run-finish
        /// artifact stats. Instance is cleared only if it still refers to this object, so a newer
        /// listener keeps its reference.
        /// </summary>
        void OnDestroy()
        {
            DisposePursuitData();
            OnLifetimeStatsDisposed();
            RemoveEventListener(true);

            if (m_statTracker != null)
            {
                m_statTracker.OnStatTrackingStarted -= OnStatTrackingStarted;
                m_statTracker.OnStatTrackingPaused -= OnStatTrackingPaused;
                m_statTracker.OnStatTrackingStopped -= OnStatTrackingStopped;
                
                m_statTracker.OnLifetimeStatsLoaded -= OnLifetimeStatsLoaded;
                m_statTracker.OnLifetimeStatsDisposed -= OnLifetimeStatsDisposed;
            }

            if (Instance == this)
            {
                Instance = null;
            }
        }

        private void OnStatTrackingStarted(StatTrackingData _runtimeStats, bool _bDiscardStats)
        {
            m_runtimeStats = _runtimeStats;
            AddEventListener();
        }

        /// <summary>
        /// Passing true keeps per-run state (unique sets, floor timer) and skips artifact
        /// run-finish stats, so a resumed run continues where it left off. m_runtimeStats is kept.
        /// </summary>
        private void OnStatTrackingPaused(StatTrackingData _runtimeStats, bool _bDiscardStats)
        {
            RemoveEventListener(true);
        }

        /// <summary>
        /// The final calculations run before the listeners are removed, while m_runtimeStats is
        /// still set. RemoveEventListener(false) then adds artifact run stats and clears per-run
        /// sets, and only after that is the run data released.
        /// </summary>
        private void OnStatTrackingStopped(StatTrackingData _runtimeStats, bool _bDiscardStats)
        {
            if (!_bDiscardStats)
            {
                CalculateDungeonTime();
                CalculateLostGold();
                CalculateEarnedMedals();
            }

            RemoveEventListener(false);
            m_runtimeStats = null;
        }

        private void AddEventListener()
        {
			StartExplorationStatTracking();
            StartCombatStatTracking();
        }
		
		/// <summary>
		/// When _bPaused is false, run-finish artifact stats are applied and per-run pickup,
		/// encounter and floor-timer state is cleared.
		/// </summary>
		private void RemoveEventListener(bool _bPaused)
        {
            StopExplorationStatTracking(_bPaused);
            StopCombatStatTracking();
        }

        /// <summary>
        /// In the menu only pursuit levels are loaded. In any other state, the customization hook
        /// and the spell and resource handlers are added as well.
        /// </summary>
        private void OnLifetimeStatsLoaded(StatTrackingData _lifetimeStats)
        {
            if (GameStateManager.eGameState == GameStateManager.GameState.Menu)
            {
                LoadPursuitLevels();
            }
            else
            {
                InitializeIngameStatTracking();
            }
        }

        /// <summary>
        /// Undoes what InitializeIngameStatTracking added. It is also called from OnDestroy;
        /// removing a delegate that was never added from a C# event does nothing.
        /// </summary>
        private void OnLifetimeStatsDisposed()
        {
            ProgressionSaveData.s_onPlayerProgressionInitialized -= LoadCustomizationPiecesAfterProgressionLoaded;
            StopSpellTracking();
            StopResourceStatTracking();
        }

        /// <summary>
        /// Spell and resource handlers last as long as the lifetime stats, not a run. Several of
        /// them write through StatTracker.Instance instead of m_runtimeStats.
        /// </summary>
        private void InitializeIngameStatTracking()
        {
            ProgressionSaveData.s_onPlayerProgressionInitialized += LoadCustomizationPiecesAfterProgressionLoaded;
            LoadPursuitLevels();
            StartSpellTracking();
            StartResourceStatTracking();
        }

        /// <summary>
        /// Runs when progression save data finishes initializing. Each pursuit loads its unlocked
        /// pieces first, then the locked GUIDs from the customization database are passed to
        /// ProgressionSaveData.
        /// </summary>
        private void LoadCustomizationPiecesAfterProgressionLoaded()
        {
            for (int i = 0; i < m_arRuntimePursuitData.Length; ++i)
            {
                m_arRuntimePursuitData[i]?.LoadUnlockedCustizationPieces();
            }
            LoadLockedCustomizationPieces();
        }
        private void LoadLockedCustomizationPieces()
        {
            CharacterCreation.CharacterCustomizatonDatabase customizationDatabase = GameDatabaseLoader.GetLoadedDatabase(ScriptableObjectDatabaseType.CharacterCustomization) as CharacterCreation.CharacterCustomizatonDatabase;
            ProgressionSaveData.SetLockedNonDefaultCustomizationPiecesAfterLoading(customizationDatabase.GetGUIDsOfLockedPieces());
        }
        /// <summary>
        /// The array gets one slot per configured pursuit. Pursuits that are null or have no medal
        /// are skipped and leave their slot null with no map entry.
        /// </summary>
        private void InitializePursuitData()
		{
			m_arRuntimePursuitData= new RuntimePursuitData[m_arGameplayPursuits.Length];
            m_dictMedalPursuitDataMap = new Dictionary<MedalBase_SO, RuntimePursuitData>();
			for(int i= 0; i < m_arGameplayPursuits.Length; i++)
			{
				var gameplayPursuitSO= m_arGameplayPursuits[i];
				if(gameplayPursuitSO== null || gameplayPursuitSO.AssociatedMedalSO== null)
				{
					continue;
				}
				RuntimePursuitData newRuntimePursuitData= new RuntimePursuitData(gameplayPursuitSO);
				m_arRuntimePursuitData[i]= newRuntimePursuitData;
                m_dictMedalPursuitDataMap[gameplayPursuitSO.AssociatedMedalSO] = newRuntimePursuitData;
			}
			// Static copy of the configured pursuits, readable without the instance.
			arGameplayPursuits= m_arGameplayPursuits;
		}

		/// <summary>
		/// Disposes every runtime pursuit entry that exists, then drops both the instance array and
		/// the static copy.
		/// </summary>
		private void DisposePursuitData() 
		{
			for(int i= 0; i < m_arRuntimePursuitData.Length; ++i)
			{
				m_arRuntimePursuitData[i]?.Dispose();
			}
			m_arRuntimePursuitData= null;
			arGameplayPursuits= null;
		}

		private void LoadPursuitLevels() 
		{
			for(int i= 0; i < m_arRuntimePursuitData.Length; ++i)
			{
				m_arRuntimePursuitData[i]?.LoadPursuitLevel();
			}
		}

        /// <summary>
        /// Returns early in the tutorial, before liProgressedPursuits is replaced, so that list
        /// keeps its previous contents. Otherwise it asks each medal for the highest tier the run's
        /// stats reached, records that tier and passes it to the mapped pursuit. Points are summed:
        /// tiers worth 10 and 25 add 35 to the total-points stat in one call.
        /// </summary>
        private void CalculateEarnedMedals() {
            if (GameStateManager.bInTutorial) {
                return;
            }

            bool bUnlockedCharacterCustomizationPieces = false;

            int iTotalPursuitPointsGained= 0;
            liProgressedPursuits = new List<PursuitProgressionData>();
            for(int i= 0; i < m_arMedals.Length; i++)
            {
                MedalBase_SO medalSO= m_arMedals[i];
                MedalTierData highestTierEarned = medalSO.GetMedalTier(m_runtimeStats);

                if (highestTierEarned != null)
                {
                    m_runtimeStats.AddEarnedMedalTier(highestTierEarned);

                    if (m_dictMedalPursuitDataMap.TryGetValue(medalSO, out RuntimePursuitData runtimePursuitData))
                    {
                        // The call comes before the OR so every pursuit is notified even after an
                        // earlier one already unlocked customization pieces.
                        bUnlockedCharacterCustomizationPieces = runtimePursuitData.bOnMedalTierEarned(highestTierEarned, liProgressedPursuits) || bUnlockedCharacterCustomizationPieces;
                        iTotalPursuitPointsGained += highestTierEarned.iPursuitPoints;
                    }
                }
            }

			if(iTotalPursuitPointsGained> 0)
			{
				m_runtimeStats.ModifyStat(m_totalPursuitPointsEarnedStatSO, iTotalPursuitPointsGained);
			}
			// Sorted once, after every earned tier has been added.
			m_runtimeStats.SortEarnedMedalList();

			if (bUnlockedCharacterCustomizationPieces)
			{
				ProgressionSaveData.SaveUnlockedCustomizationPieces();
			}
		}

        /// <summary>
        /// Adds 99999 points to each existing pursuit and writes the sum as one stat change; three
        /// pursuits give 299997. With no run active, the change goes to lifetime stats and the
        /// update event is raised by hand.
        /// </summary>
        public void CheatMaxAllPursuits() 
        {
            bool bUnlockedCharacterCustomizationPieces = false;
            int iTotalPursuitPointsGained = 0;
            for (int i = 0; i < m_arRuntimePursuitData.Length; ++i)
            {
                if (m_arRuntimePursuitData[i] == null)
                    continue;

                bUnlockedCharacterCustomizationPieces = m_arRuntimePursuitData[i].bAddPursuitPoints(99999) || bUnlockedCharacterCustomizationPieces;
                iTotalPursuitPointsGained += 99999;
            }

            bool bStatTrackingStarted = m_runtimeStats != null;
            (m_runtimeStats ?? m_statTracker.LifeTimeStats).ModifyStat(m_totalPursuitPointsEarnedStatSO, iTotalPursuitPointsGained);
            if (!bStatTrackingStarted)
            {
                m_statTracker.CheatInvokeRuntimeDataUpdatedEvent();
            }
            
            if (bUnlockedCharacterCustomizationPieces)
            {
                ProgressionSaveData.SaveUnlockedCustomizationPieces();
            }
        }
        
        /// <summary>
        /// Matches by the pursuit asset's name and stops at the first match. The stat change and
        /// the save happen only when the points unlocked customization pieces.
        /// </summary>
        public void CheatAddPursuitPoints(string _strPursuit, int _iPoints) 
        {
            for (int i = 0; i < m_arRuntimePursuitData.Length; ++i)
            {
                RuntimePursuitData runtimePursuitData = m_arRuntimePursuitData[i];
                if (runtimePursuitData?.PursuitSO.name == _strPursuit)
                {
                    bool bUnlockedCharacterCustomizationPieces = runtimePursuitData.bAddPursuitPoints(_iPoints);
                    if (bUnlockedCharacterCustomizationPieces) {
                        bool bStatTrackingStarted = m_runtimeStats != null;
                        (m_runtimeStats ?? m_statTracker.LifeTimeStats).ModifyStat(m_totalPursuitPointsEarnedStatSO, _iPoints);
                        if (!bStatTrackingStarted) {
                            m_statTracker.CheatInvokeRuntimeDataUpdatedEvent();
                        }
                        
                        ProgressionSaveData.SaveUnlockedCustomizationPieces();
                    }
                    break;
                }
            }
        }

		private void StartSpellTracking()
        {
			EntityAbilityHandler.s_abilityFinishedStatTrackingEvent += OnAbilityFinished;
        }

		private void StopSpellTracking()
        {
			EntityAbilityHandler.s_abilityFinishedStatTrackingEvent -= OnAbilityFinished;
        }
        
        private void OnAbilityFinished(AbilityBase _abilityBase, Entity _entityOwner) 
        {
            TrackUsedSpells(_abilityBase, _entityOwner);
        }

        /// <summary>
        /// Counts only the player entity with id 0 or below; other entities are ignored. The count
        /// goes through StatTracker.Instance, so a run does not need to be active.
        /// </summary>
        private void TrackUsedSpells(AbilityBase _abilityBase, Entity _entityOwner)
        {
			if (!_entityOwner.bIsPlayerEntity || _entityOwner.iPlayerId > 0)
			{
				return;
			}

			StatTracker.Instance.ModifyStat(_abilityBase.SpellUsedStatSO, 1);
		}

		private void StartExplorationStatTracking()
		{
			// If an event manager instance does not exist yet, its subscription is skipped without
			// error.
			UnityEventManager<DropEvent>.Instance?.AddListener<DropDataCreatedEvent>(OnObjectDropped);
			UnityEventManager<DropEvent>.Instance?.AddListener<DropPickUpEvent>(OnObjectPickedUp);
			UnityEventManager<EncounterEvent>.Instance?.AddListener<EncounterCompletedEvent>(OnEncounterCompleted);
			Entity.OnEntityEncounteredInDungeon += OnEntityEncounteredInDungeon;
			DungeonGenerationManager.OnDungeonFloorStarted += OnDungeonFloorStarted;
		}

		private void StopExplorationStatTracking(bool _bPaused)
		{
			UnityEventManager<DropEvent>.Instance?.RemoveListener<DropDataCreatedEvent>(OnObjectDropped);
			UnityEventManager<DropEvent>.Instance?.RemoveListener<DropPickUpEvent>(OnObjectPickedUp);
			UnityEventManager<EncounterEvent>.Instance?.RemoveListener<EncounterCompletedEvent>(OnEncounterCompleted);
			Entity.OnEntityEncounteredInDungeon -= OnEntityEncounteredInDungeon;
			DungeonGenerationManager.OnDungeonFloorStarted -= OnDungeonFloorStarted;

			if (!_bPaused)
			{
				IncrementArtifactStatsOnRunFinish();
				m_hashUniquePickedUpArtifacts = null;
				m_hashUniquePickedUpConsumables = null;
				m_hashUniqueEncounteredEntities = null;
				m_lastFloorCompletionTime = default;
			}
		}

		/// <summary>
		/// Only artifact drops that can come from the pool count. The GUID set lives in the run
		/// data, and HashSet.Add returns false for a repeat, so each artifact is counted once per
		/// run.
		/// </summary>
		private void OnObjectDropped(DropDataCreatedEvent _event)
		{
			for (int i = 0; i < _event.m_liDropData.Count; ++i)
			{
				RuntimeDropData runtimeDropData = _event.m_liDropData[i];

				if (runtimeDropData.m_bCanDropFromPool == false || runtimeDropData.Drop.eDropType != DropEntry.DropType.Artifact)
				{
					continue;
				}

				ArtifactDrop artifactDrop = runtimeDropData.Drop.DropBase as ArtifactDrop;
				if (artifactDrop is null || m_runtimeStats.m_hashUniqueArtifactsFound.Add(artifactDrop.SelectedArtifactData.strGuid) == false)
				{
					continue;
				}

				m_runtimeStats.ModifyStat(m_uniqueArtifactsFoundStatSO, 1);
			}
		}
		
		/// <summary>
		/// Each artifact or consumable GUID adds to its own stat on the first pickup of the run
		/// only. Other drop types are ignored.
		/// </summary>
		private void OnObjectPickedUp(DropPickUpEvent _event)
        {
			switch (_event.m_dropObject.DropBase.eDropType)
            {
				case DropEntry.DropType.Artifact:
				{
					m_hashUniquePickedUpArtifacts ??= new HashSet<string>();

					ArtifactDrop artifactDrop = _event.m_dropObject.DropBase as ArtifactDrop;
					if(m_hashUniquePickedUpArtifacts.Add(artifactDrop.SelectedArtifactData.strGuid))
					{
						m_runtimeStats.ModifyStat(artifactDrop.SelectedArtifactData.CollectedAmountStatSO, 1);
					}
				}
				break;
				
				case DropEntry.DropType.Consumable:
				{
					m_hashUniquePickedUpConsumables ??= new HashSet<string>();

					ConsumableDrop consumableDrop = _event.m_dropObject.DropBase as ConsumableDrop;
					if(m_hashUniquePickedUpConsumables.Add(consumableDrop.Consumable.strGuid))
					{
						m_runtimeStats.ModifyStat(consumableDrop.Consumable.UniquelyPickedUpInDungeonStatSO, 1);
					}
				}
				break;

			}
        }
        
		/// <summary>
		/// A challenge counts only if the current room's slot is also a challenge encounter. A
		/// missing manager or room compares as unequal, so nothing is counted. Every completed
		/// secret counts.
		/// </summary>
		private void OnEncounterCompleted(EncounterCompletedEvent _event)
		{
			switch (_event.m_encounter.eEncounterType)
			{
				case Encounter.Encounter.EncounterType.Challenge:
				{
					if (DungeonGenerationManager.Instance?.CurrentRoomRuntimeData?.m_slot.eEncounterType == DungeonEncounterType.Challenge)
					{
						m_runtimeStats.ModifyStat(m_challengeEncountersCompletedStatSO, 1);
					}
				}
				break;
				
				case Encounter.Encounter.EncounterType.Secret:
				{
					m_runtimeStats.ModifyStat(m_secretsSolvedStatSO, 1);
				}
				break;
			}
		}
		
		/// <summary>
		/// Adds whole dungeon seconds to total time every time. Clear time gets the same number
		/// only when the run succeeded.
		/// </summary>
		private void CalculateDungeonTime()
		{
			int iSecondsInDungeon = DungeonGenerationManager.DungeonClock.iTotalSeconds();
			m_runtimeStats.ModifyStat(m_totalTimeInDungeonStatSO, iSecondsInDungeon);
			
			if (m_runtimeStats.m_bRunSuccessful)
            {
				m_runtimeStats.ModifyStat(m_dungeonClearTimeStatSO, iSecondsInDungeon);
            }
		}

		/// <summary>
		/// Counts a floor as quick if it took under 15 minutes since the previous finish. Finishes
		/// at 12:00 and 25:30 give 13.5 minutes, which counts; 10:00 and 26:00 give 16, which does
		/// not. The current time is then stored for the next floor.
		/// </summary>
		private void CheckFloorQuickCompletion()
		{
			TimeSpan timeSpan = DungeonGenerationManager.DungeonClock.Elapsed;
			if ((timeSpan - m_lastFloorCompletionTime).TotalMinutes < 15)
			{
				m_runtimeStats.ModifyStat(m_floorsQuickCompletionStatSO, 1);
			}

			m_lastFloorCompletionTime = timeSpan;
		}

		/// <summary>
		/// Ignored outside the OnFloor state. Each entity GUID adds to its stat once per run.
		/// </summary>
		private void OnEntityEncounteredInDungeon(EntityDataSheet _dataSheet)
        {
	        if (GameStateManager.eGameState != GameStateManager.GameState.OnFloor)
	        {
		        return;
	        }

			m_hashUniqueEncounteredEntities ??= new HashSet<string>();

			if(m_hashUniqueEncounteredEntities.Add(_dataSheet.strGuid))
			{
				m_runtimeStats.ModifyStat(_dataSheet.UniquelyEncounteredInDungeonStatSO, 1);
			}
        }
		
		/// <summary>
		/// Applies the stat changes the current floor's data lists for entering it. A floor with no
		/// data or no list changes nothing, and null entries are skipped.
		/// </summary>
		private void OnDungeonFloorStarted()
		{
			DungeonFloorData floorData = DungeonGenerationManager.Instance.FloorData;
			if (floorData == null || floorData.arModifyStatsOnEnter == null)
				return;

			int iStatDataCount = floorData.arModifyStatsOnEnter.Length;
			for (int i = 0; i < iStatDataCount; ++i)
			{
				DungeonFloorStatData statData = floorData.arModifyStatsOnEnter[i];
				if (statData == null)
					continue;

				m_runtimeStats.ModifyStat(statData.StatSO, statData.iModifyBy);
			}
		}

		/// <summary>
		/// Runs from StopExplorationStatTracking before the run data is released. Each active
		/// artifact of player controller 0 adds one finished run. The imprinted artifact is counted
		/// separately unless it was already found in the active list with a stat.
		/// </summary>
		private void IncrementArtifactStatsOnRunFinish()
		{
			PlayerEntityController playerController= EntityPossessionManager.Instance.GetPlayerController(0);

			IAbilityArtifact imprintedArtifact= playerController.PlayerArtifactData.ImprintedArtifact;
			bool bHasIncrementedImprintedArtifact = false;

			foreach (IAbilityArtifact primedArtifact in playerController.PlayerArtifactData.m_liActiveArtifacts)
			{
				StatTracker.Instance.ModifyStat(primedArtifact.FinishedDungeonRunStatSO, 1);

				//Determine whether we have incremented the imprinted artifact.
				if (primedArtifact.FinishedDungeonRunStatSO == null)
				{
					continue;
				}
				if(primedArtifact == imprintedArtifact)
				{
					bHasIncrementedImprintedArtifact= true;
				}
			}

			//If we could not find the imprinted artifact in the list of activated artifacts, we increment its statSO individually.
			if(!bHasIncrementedImprintedArtifact && imprintedArtifact!= null)
			{
				StatTracker.Instance.ModifyStat(imprintedArtifact.FinishedDungeonRunStatSO, 1);
			}
		}

        private void StartResourceStatTracking()
        {
            PlayerEntityController.OnPlayerResourceModified += OnPlayerResourcesModified;
            
            UnityEventManager<EntityEvent>.Instance?.AddListener<EntityHitpointModifiedEvent>(OnEntityHealed);
            UnityEventManager<EntityEvent>.Instance?.AddListener<EntityGainedShieldEvent>(OnEntityGainedShield);
        }

        private void StopResourceStatTracking()
        {
			PlayerEntityController.OnPlayerResourceModified -= OnPlayerResourcesModified;

			UnityEventManager<EntityEvent>.Instance?.RemoveListener<EntityHitpointModifiedEvent>(OnEntityHealed);
			UnityEventManager<EntityEvent>.Instance?.RemoveListener<EntityGainedShieldEvent>(OnEntityGainedShield);
		}
		
		/// <summary>
		/// Experience and credits record only gains. Gold records only losses as spending, as a
		/// positive number: a change of -50 adds 50.
		/// </summary>
		private void OnPlayerResourcesModified(PlayerResourceModifiedEvent _event)
        {
			if (_event.m_eResourceType == ResourceType.Experience)
            {
                if (_event.m_iAmountChanged > 0)
                {
                    StatTracker.Instance.ModifyStat(m_experienceGainedStatSO, _event.m_iAmountChanged);
                }
            }
            else if(_event.m_eResourceType == ResourceType.Gold)
            {
                if (_event.m_iAmountChanged < 0)
                {
                    StatTracker.Instance.ModifyStat(m_goldSpentStatSO, Mathf.Abs(_event.m_iAmountChanged));
                }
            }
            else if (_event.m_eResourceType == ResourceType.Credits)
            {
                if (_event.m_iAmountChanged > 0)
                {
                    StatTracker.Instance.ModifyStat(m_creditGainedStatSO, _event.m_iAmountChanged);
                }
            }
        }

        /// <summary>
        /// Counts only positive actual healing on player entities, cut down to an int, so 7.9 adds
        /// 7. This handler lives beyond a run, so healing while no run is tracked is dropped by the
        /// null check.
        /// </summary>
        private void OnEntityHealed(EntityHitpointModifiedEvent _event)
        {
            if (!_event.m_entitySender.bIsPlayerEntity || _event.m_fActualModifyAmount <= 0f)
                return;

            m_runtimeStats?.ModifyStat(m_healthGainedStatSO, (int)_event.m_fActualModifyAmount);
        }

        /// <summary>
        /// The shield amount is cut down to an int in the same way. Shields gained when no run is
        /// active are not recorded.
        /// </summary>
        private void OnEntityGainedShield(EntityGainedShieldEvent _event)
        {
            if (!_event.m_entitySender.bIsPlayerEntity)
                return;

			m_runtimeStats?.ModifyStat(m_shieldHealthGainedStatSO, (int)_event.m_fShieldAmountGained);
        }
        
        /// <summary>
        /// Called only at a kept stop: the player's remaining currency is added to the gold-lost
        /// stat.
        /// </summary>
        private void CalculateLostGold()
        {
            m_runtimeStats.ModifyStat(m_goldLostStatSO, PlayerEntityController.StaticPlayerResources.iCurrency);
        }
		
		private void StartCombatStatTracking()
        {
        	UnityEventManager<EntityEvent>.Instance?.AddListener<EntityDestroyedEvent>(OnEntityDestroyed);
            UnityEventManager<EntityEvent>.Instance?.AddListener<EntityTakeDamageEvent>(OnEntityTakeDamage);
            DungeonGenerationManager.OnDungeonFloorFinished += OnDungeonFloorFinished;
        }

        /// <summary>
        /// The damage flag is reset here so that a pause or stop never carries it into the next
        /// floor.
        /// </summary>
        private void StopCombatStatTracking()
        {
			m_bPlayerTookHealthDamageInFloor = false;
			
        	UnityEventManager<EntityEvent>.Instance?.RemoveListener<EntityDestroyedEvent>(OnEntityDestroyed);
			UnityEventManager<EntityEvent>.Instance?.RemoveListener<EntityTakeDamageEvent>(OnEntityTakeDamage);
			DungeonGenerationManager.OnDungeonFloorFinished -= OnDungeonFloorFinished;
		}

        /// <summary>
        /// Every destroyed entity adds to its data sheet's stat. Foe and spell stats follow only
        /// for Defeat or SoulDefeat, and the foe count only for enemy affiliation.
        /// </summary>
        private void OnEntityDestroyed(EntityDestroyedEvent _event)
        {
			m_runtimeStats.ModifyStat(_event.m_entitySender.DataSheet.DestroyedInDungeonStatSO, 1);
			
			if (_event.m_destroyData.m_eDestroyReason != EntityDestroyData.DestroyReason.Defeat && _event.m_destroyData.m_eDestroyReason != EntityDestroyData.DestroyReason.SoulDefeat)
				return;

			if (_event.m_entitySender.eGetAffiliation() == EntityDataEnums.Affiliation.Enemy)
			{
				m_runtimeStats.ModifyStat(m_foesDefeatedStatSO, 1);
			}

			TrackDefeatSpells(_event);
        }

		/// <summary>
		/// Walks the effect groups still on the destroyed entity and skips those whose origin is
		/// not a tracked ability. Each ability adds to the unique-defeat stat once per run. Two
		/// burn stacks from one spell still add only one to that spell's DefeatEnemyStatSO.
		/// </summary>
		private void TrackDefeatSpells(EntityDestroyedEvent _event)
		{
			EntityEffectHandler effectHandler= _event.m_entitySender.SubComponent<EntityEffectHandler>();
			int iEffectGroupCount= effectHandler.liEffectGroupRemovalTimeline.Count;
			for (int i=0; i < iEffectGroupCount; i++)
			{
				if (effectHandler.liEffectGroupRemovalTimeline[i].OriginatedAbility is not AbilityBase ability || !ability.bIncludeInPlayerSpellStatTracking)
					continue;
				
				if (m_runtimeStats.m_hashUniqueDefeatSpells.Add(ability.strGuid))
				{
					m_runtimeStats.ModifyStat(m_uniqueSpellsDefeatStatSO, 1);
				}

				if (ability.DefeatEnemyStatSO != null && s_hashDefeatEnemySpellCache.Add(ability.strGuid))
				{
					m_runtimeStats.ModifyStat(ability.DefeatEnemyStatSO, 1);
				}
			}
			
			s_hashDefeatEnemySpellCache.Clear();
		}

		/// <summary>
		/// Any positive health damage marks the floor as damaged. The hit stat grows on every event
		/// from a player entity.
		/// </summary>
		private void OnEntityTakeDamage(EntityTakeDamageEvent _event)
		{
			if (!_event.m_entitySender.bIsPlayerEntity)
				return;

			for (int i = 0; i < _event.m_arDamageTakenOfType.Length; i++)
			{
				if (_event.fGetDamageToHealthType(EntityHealth.HealthType.Health) > 0f)
				{
					m_bPlayerTookHealthDamageInFloor = true;
					break;
				}
			}

			m_runtimeStats.ModifyStat(m_playerHitStatSO, 1);
		}

		/// <summary>
		/// The quick-completion check runs before the early return, so every floor finish is timed.
		/// A damaged floor resets the flag; an undamaged one adds to the no-damage stat.
		/// </summary>
		private void OnDungeonFloorFinished(bool _bHasNextFloor)
		{
			CheckFloorQuickCompletion();
			
			if (m_bPlayerTookHealthDamageInFloor)
			{
				m_bPlayerTookHealthDamageInFloor = false;
				return;
			}

			m_runtimeStats.ModifyStat(m_floorCompletionWithoutTakingDamageStatSO, 1);
		}
        /// <summary>
        /// Set in InitializePursuitData and cleared in DisposePursuitData.
        /// </summary>
        public static GameplayPursuit_SO[] arGameplayPursuits { get; private set; }
        
		/// <summary>
		/// Set in Awake, cleared in OnDestroy only while it still refers to that object.
		/// </summary>
		public static StatTrackingEventListener Instance { get; private set; }
    }
}
