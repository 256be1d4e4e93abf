using System.IO;
using System.Linq;
using ELLEDEX.DungeonSystem.DungeonRoom;
using ELLEDEX.Entities;
using ELLEDEX.Entities.SubComponents;
using ELLEDEX.EntityAbilities;
using ELLEDEX.GameState;
using ELLEDEX.PlayerProgression.PlayerResources;
using ELLEDEX.SaveLoad;
using ELLEDEX.StatTrackingSystem.EventListener;
using UnityEngine;
using Xunit;
using static ELLEDEX.Entities.EntityDestroyData.DestroyReason;

namespace Tests
{
    public class StatTrackingTests : SceneTest
    {
        private RuntimePursuitData Slayer => m_scene.Listener.arRuntimePursuitData[0];
        private RuntimePursuitData Seeker => m_scene.Listener.arRuntimePursuitData[1];

        /// <summary>Rebuilds the listener with an empty entry after the pursuits, whose slot stays null.</summary>
        private void AddEmptyPursuitEntry()
        {
            GameplayPursuit_SO[] arPursuits = StatTrackingEventListener.arGameplayPursuits.Append(null).ToArray();
            m_scene.Listener.gameObject.SendMessage("OnDestroy");
            m_scene.Listener.Fill("m_arGameplayPursuits", arPursuits).gameObject.SendMessage("Awake");
            Load(GameStateManager.GameState.OnFloor);
        }

        [Fact]
        public void EventsCountOnlyWhileARunIsTrackedAndPauseKeepsTheUniqueSets()
        {
            Get("slime").OnEncounteredInDungeon();
            Tracker.StartStatTracking();
            Get("slime").OnEncounteredInDungeon();
            Tracker.PauseStatTracking();
            Get("skeleton").OnEncounteredInDungeon();
            Tracker.StartStatTracking();
            Get("slime").OnEncounteredInDungeon();
            Tracker.StopStatTracking(true, false);
            Tracker.StartStatTracking();
            Get("slime").OnEncounteredInDungeon();
            Tracker.StopStatTracking(true, false);

            Assert.Equal(new[] { 2, 0 }, Lifetime("slimeMet", "skeletonMet"));
        }

        [Fact]
        public void CombatCountsHitsUndamagedFloorsDefeatsAndDefeatSpells()
        {
            Tracker.StartStatTracking();
            Hit(EntityHealth.HealthType.Shield);
            Hit(EntityHealth.HealthType.Health, "slime");
            m_scene.Dungeon.FinishFloor(true);
            for (int i = 0; i < 2; i++)
            {
                Hit(EntityHealth.HealthType.Health);
                m_scene.Dungeon.FinishFloor(true);
            }
            m_scene.Dungeon.FinishFloor(false);
            m_scene.Kill("slime", Defeat, "fireball", "fireball", "frostbolt");
            m_scene.Kill("skeleton", SoulDefeat, "fireball");
            m_scene.Kill("golem", Defeat, "fireball");
            m_scene.Kill("slime", Despawn, "fireball");
            Tracker.StopStatTracking(true, false);

            Assert.Equal(new[] { 3, 2, 2, 2, 1, 1, 3 }, Lifetime("playerHit", "floorCompletionWithoutTakingDamage", "foesDefeated", "slimeDestroyed", "golemDestroyed", "uniqueSpellsDefeat", "fireballDefeats"));
        }

        [Fact]
        public void ExplorationCountsUniqueFindsEncountersMeetingsAndFloors()
        {
            Tracker.StartStatTracking();
            m_scene.Dungeon.StartFloor(m_scene.Floor, 0);
            m_scene.Drop("artifact amulet", true);
            m_scene.Drop("artifact amulet", true);
            m_scene.Drop("artifact ring", false);
            m_scene.PickUp("artifact amulet");
            m_scene.PickUp("artifact amulet");
            m_scene.PickUp("consumable potion");
            m_scene.PickUp("consumable potion");
            Room(DungeonEncounterType.Combat);
            m_scene.Complete("challenge");
            Room(DungeonEncounterType.Challenge);
            m_scene.Complete("challenge");
            m_scene.Complete("secret");
            GameStateManager.eGameState = GameStateManager.GameState.Menu;
            Get("slime").OnEncounteredInDungeon();
            GameStateManager.eGameState = GameStateManager.GameState.OnFloor;
            Get("skeleton").OnEncounteredInDungeon();
            foreach (int iSeconds in new[] { 600, 800, 900 })
            {
                m_scene.Wait(iSeconds);
                m_scene.Dungeon.FinishFloor(true);
                m_scene.Dungeon.StartFloor(m_scene.Floor, 1);
            }
            Tracker.StopStatTracking(true, false);

            Assert.Equal(new[] { 1, 1, 1, 1, 1, 0, 1, 4, 2 }, Lifetime("uniqueArtifactsFound", "amuletCollected", "potionPickedUp", "challengeEncountersCompleted", "secretsSolved", "slimeMet", "skeletonMet", "floorsEntered", "floorsQuickCompletion"));
        }

        [Fact]
        public void RunEndWritesTimeLostGoldAndArtifactFinishesUnlessDiscarded()
        {
            Controller.ModifyResource(ResourceType.Gold, 70);
            Controller.PlayerArtifactData.m_liActiveArtifacts.Add(m_scene.dictArtifacts["amulet"]);
            Controller.PlayerArtifactData.ImprintedArtifact = m_scene.dictArtifacts["ring"];
            for (int i = 0; i < 4; i++)
            {
                if (i == 2)
                {
                    Controller.PlayerArtifactData.m_liActiveArtifacts.Add(m_scene.dictArtifacts["ring"]);
                }
                Tracker.StartStatTracking();
                m_scene.Dungeon.StartFloor(m_scene.Floor, 0);
                m_scene.Wait(90);
                Tracker.StopStatTracking(i != 1, i == 3);
            }

            Assert.Equal(new[] { 270, 180, 210, 3, 3 }, Lifetime("totalTimeInDungeon", "dungeonClearTime", "goldLost", "amuletRunsFinished", "ringRunsFinished"));
        }

        [Fact]
        public void InGameLifetimeStatsCountSpellsAndResourceGains()
        {
            Entity secondPlayer = new GameObject("player2").AddComponent<Entity>().Fill("m_iPlayerId", 1);
            secondPlayer.gameObject.AddComponent<EntityAbilityHandler>().OnAbilityFinished(m_scene.dictAbilities["fireball"]);
            Get("slime").SubComponent<EntityAbilityHandler>().OnAbilityFinished(m_scene.dictAbilities["fireball"]);
            Get("player").SubComponent<EntityAbilityHandler>().OnAbilityFinished(m_scene.dictAbilities["fireball"]);
            foreach (int iAmount in new[] { 50, -20 })
            {
                Controller.ModifyResource(ResourceType.Experience, iAmount);
                Controller.ModifyResource(ResourceType.Credits, iAmount);
                Controller.ModifyResource(ResourceType.Gold, iAmount);
            }
            Tracker.StartStatTracking();
            Raise(new EntityHitpointModifiedEvent { m_entitySender = Get("player"), m_fActualModifyAmount = 4.9f });
            Raise(new EntityHitpointModifiedEvent { m_entitySender = Get("player"), m_fActualModifyAmount = -3f });
            Raise(new EntityHitpointModifiedEvent { m_entitySender = Get("slime"), m_fActualModifyAmount = 8f });
            Raise(new EntityGainedShieldEvent { m_entitySender = Get("player"), m_fShieldAmountGained = 6f });
            Raise(new EntityGainedShieldEvent { m_entitySender = Get("slime"), m_fShieldAmountGained = 8f });
            Tracker.StopStatTracking(true, false);
            // Still in the dungeon after the run: heals and shields have no run to count into.
            Raise(new EntityHitpointModifiedEvent { m_entitySender = Get("player"), m_fActualModifyAmount = 2f });
            Raise(new EntityGainedShieldEvent { m_entitySender = Get("player"), m_fShieldAmountGained = 2f });

            Assert.Equal(new[] { 1, 50, 50, 20, 4, 6 }, Lifetime("fireballUsed", "experienceGained", "creditGained", "goldSpent", "healthGained", "shieldHealthGained"));

            // A listener destroyed in a run is reached by no game event and no progression load.
            m_scene.liObjects.Remove(m_scene.Listener.gameObject);
            Tracker.StartStatTracking();
            m_scene.Listener.gameObject.SendMessage("OnDestroy");
            Controller.ModifyResource(ResourceType.Gold, -10);
            m_scene.Kill("slime", Defeat);
            ProgressionSaveData.LoadPlayerProgression();
            Tracker.StopStatTracking(true, false);
            Assert.Equal(new[] { 20, 0 }, Lifetime("goldSpent", "slimeDestroyed"));
        }

        [Fact]
        public void RunEndAwardsHighestMedalTiersAndAdvancesPursuits()
        {
            Tracker.StartStatTracking();
            m_scene.Kill("slime", Defeat);
            m_scene.Complete("secret");
            m_scene.Complete("secret");
            Tracker.StopStatTracking(true, false);

            Assert.Equal(new[] { 150, 40 }, Tracker.LifeTimeStats.liEarnedMedalTiers.Select(_tier => _tier.iPursuitPoints));
            Assert.Equal(190, Lifetime("totalPursuitPointsEarned"));
            Assert.Equal((150, 1, 1), (Seeker.iEarnedPursuitPoints, Seeker.iPursuitLevel, Seeker.iUnlockedAssociatedCustomizationPieces));
            Assert.Equal((40, 0), (Slayer.iEarnedPursuitPoints, Slayer.iPursuitLevel));
            Assert.Single(File.ReadAllLines(strSaveFile));
            PursuitProgressionData seekerProgression = StatTrackingEventListener.liProgressedPursuits[1];
            Assert.Equal((0f, 0.5f, 0, 1), (seekerProgression.m_fLevelProgressBefore, seekerProgression.m_fLevelProgressAfter, seekerProgression.m_iLevelBefore, seekerProgression.m_iLevelAfter));
            Assert.Equal(2, StatTrackingEventListener.liProgressedPursuits.Count);

            GameStateManager.bInTutorial = true;
            Tracker.StartStatTracking();
            m_scene.Complete("secret");
            Tracker.StopStatTracking(true, false);
            Assert.Equal(2, Tracker.LifeTimeStats.liEarnedMedalTiers.Count);
            Assert.Equal(190, Lifetime("totalPursuitPointsEarned"));
            Assert.Equal(150, Seeker.iEarnedPursuitPoints);
        }

        [Fact]
        public void PursuitLevelsLoadFromLifetimeMedalsAndPieceCountsAfterProgression()
        {
            AddEmptyPursuitEntry();
            Tracker.StartStatTracking();
            m_scene.Kill("slime", Defeat);
            m_scene.Kill("slime", Defeat);
            m_scene.Kill("slime", Defeat);
            Tracker.StopStatTracking(true, false);
            m_scene.Listener.CheatAddPursuitPoints("Pursuit_Slayer", 50);
            Assert.Equal(170, Slayer.iEarnedPursuitPoints);
            Load(GameStateManager.GameState.Menu);
            Assert.Equal((120, 1), (Slayer.iEarnedPursuitPoints, Slayer.iPursuitLevel));

            File.WriteAllLines(strSaveFile, new[] { "helmet_iron", "cape_red", "crown_gold" });
            GameStateManager.eGameState = GameStateManager.GameState.OnFloor;
            Tracker.DisposeLifetimeStats();
            Tracker.LoadLifetimeStats();
            ProgressionSaveData.LoadPlayerProgression();
            Assert.Equal((3, 3), (Slayer.iUnlockedAssociatedCustomizationPieces, Slayer.iTotalAssociatedCustomizationPieces));
            Assert.Equal(1, Seeker.iUnlockedAssociatedCustomizationPieces);
            ProgressionSaveData.UnlockNonDefaultCustomizationPiece("hat_pointy", true);
            ProgressionSaveData.UnlockNonDefaultCustomizationPiece("helmet_plain", true);
            Assert.Equal((3, 2), (Slayer.iUnlockedAssociatedCustomizationPieces, Seeker.iUnlockedAssociatedCustomizationPieces));
        }

        [Fact]
        public void PursuitTextsComeFromTheLocalizedStrings()
        {
            GameplayPursuit_SO pursuitSO = Seeker.PursuitSO;
            Assert.Equal("Seeker", pursuitSO.strGetName());
            Assert.Equal("Solve the dungeon's secrets.", pursuitSO.strGetDescription());
            Assert.Equal("Each level unlocks wizard apparel.", pursuitSO.strGetApparelUnlockText());
            Assert.Equal("Medals for secrets solved", pursuitSO.strGetMedalsAwardedText());
        }

        [Fact]
        public void CheatsMaxEveryPursuitOrAddPointsToTheNamedOne()
        {
            AddEmptyPursuitEntry();
            int iUpdates = 0;
            Tracker.OnRuntimeDataUpdated += _ => iUpdates++;
            m_scene.Listener.CheatAddPursuitPoints("Pursuit_Nobody", 500);
            Assert.Equal((0, 0), (Slayer.iEarnedPursuitPoints, Seeker.iEarnedPursuitPoints));
            Assert.False(File.Exists(strSaveFile));

            m_scene.Listener.CheatAddPursuitPoints("Pursuit_Seeker", 250);
            Assert.Equal((2, 2), (Seeker.iPursuitLevel, Seeker.iUnlockedAssociatedCustomizationPieces));
            Assert.Equal(250, Lifetime("totalPursuitPointsEarned"));

            m_scene.Listener.CheatMaxAllPursuits();
            Assert.Equal((999, 3, 3), (Slayer.iPursuitLevel, Slayer.iUnlockedAssociatedCustomizationPieces, Seeker.iUnlockedAssociatedCustomizationPieces));
            Assert.Equal(250 + 2 * 99999, Lifetime("totalPursuitPointsEarned"));
            Assert.Equal(5, File.ReadAllLines(strSaveFile).Length);
            Assert.Equal(2, iUpdates);
        }
    }
}
