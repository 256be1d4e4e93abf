// The host's part, playing the engine: creates what the scene and its assets hold, fills their
// serialized fields as the inspector would, and sends Awake. It also raises the game events that the
// example's commands and the tests stand in for.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using ELLEDEX.Artifacts;
using ELLEDEX.CharacterCreation;
using ELLEDEX.CharacterCreation.Items;
using ELLEDEX.Database;
using ELLEDEX.DropFramework;
using ELLEDEX.DungeonSystem.DungeonGeneration;
using ELLEDEX.Entities;
using ELLEDEX.Entities.PossessionSystem;
using ELLEDEX.Entities.SubComponents;
using ELLEDEX.EntityAbilities;
using ELLEDEX.Encounter;
using ELLEDEX.PlayerProgression;
using ELLEDEX.SaveLoad;
using ELLEDEX.StatTrackingSystem;
using ELLEDEX.StatTrackingSystem.EventListener;
using LB_Utility.Unity.EventManager;
using UnityEngine;
using UnityEngine.Localization;
using static ELLEDEX.CharacterCreation.Items.CustomizationPieceType;
using static ELLEDEX.CharacterCreation.Items.CustomizationStyleTag;

namespace Example
{
    /// <summary>
    /// The constructor builds every object and asset in a fixed order, fills their fields, and ends
    /// by sending Awake. The dictionaries let the example's commands and the tests look these
    /// objects up by short names.
    /// </summary>
    public class Scene
    {
        /// <summary>
        /// This holds every GameObject made by Add, in creation order; Send walks this list.
        /// </summary>
        public readonly List<GameObject> liObjects = new List<GameObject>();
        /// <summary>
        /// This holds every stat made by Stat, in creation order. strStats prints stats in this
        /// order, and GetStat searches this list.
        /// </summary>
        public readonly List<GameplayStat_SO> liStats = new List<GameplayStat_SO>();
        public readonly Dictionary<string, Entity> dictEntities = new Dictionary<string, Entity>();
        public readonly Dictionary<string, AbilityBase> dictAbilities = new Dictionary<string, AbilityBase>();
        public readonly Dictionary<string, AbilityArtifact_SO> dictArtifacts = new Dictionary<string, AbilityArtifact_SO>();
        /// <summary>Drop table entries by "artifact NAME" or "consumable NAME".</summary>
        public readonly Dictionary<string, DropEntry> dictDrops = new Dictionary<string, DropEntry>();
        /// <summary>
        /// Keys are lower-case type names: "challenge" and "secret".
        /// </summary>
        public readonly Dictionary<string, ELLEDEX.Encounter.Encounter> dictEncounters = new Dictionary<string, ELLEDEX.Encounter.Encounter>();
        public readonly StatTracker Tracker;
        public readonly StatTrackingEventListener Listener;
        public readonly DungeonGenerationManager Dungeon;
        public readonly PlayerEntityController PlayerController;
        public readonly DungeonFloorData Floor;

        public Scene(string _strPersistentDataPath)
        {
            // The data path is set first, before any component is created.
            Application.persistentDataPath = _strPersistentDataPath;
            Tracker = Add<StatTracker>("StatTracker");
            // Fill is chained and returns the same object, so the listener can be stored while its
            // tracker field is set.
            Listener = Add<StatTrackingEventListener>("StatTrackingEventListener").Fill("m_statTracker", Tracker);
            // One stat asset for each stat field: m_playerHitStatSO gets the stat "playerHit".
            foreach (FieldInfo field in typeof(StatTrackingEventListener).GetFields(BindingFlags.Instance | BindingFlags.NonPublic).Where(_field => _field.FieldType == typeof(GameplayStat_SO)))
            {
                // The slice removes the first two and the last six characters, so it expects each
                // such field to be named m_…StatSO. These stats are created first, so they print
                // first.
                Listener.Fill(field.Name, Stat(field.Name[2..^6]));
            }

            // Only the player gets player id 0, which makes bIsPlayerEntity true; the others keep
            // -1. Each entity adds two stats, NAMEMet and NAMEDestroyed.
            AddEntity("player", EntityDataEnums.Affiliation.Ally, 0);
            AddEntity("slime", EntityDataEnums.Affiliation.Enemy);
            AddEntity("skeleton", EntityDataEnums.Affiliation.Enemy);
            // The golem is an ally without a player id: a friendly entity that is not a player.
            AddEntity("golem", EntityDataEnums.Affiliation.Ally);
            dictAbilities["fireball"] = Asset<AbilityBase>("fireball").Fill("m_spellUsedStatSO", Stat("fireballUsed")).Fill("m_defeatEnemyStatSO", Stat("fireballDefeats"));
            // Frostbolt has no defeat stat, and its m_bIncludeInPlayerSpellStatTracking is false,
            // unlike fireball.
            dictAbilities["frostbolt"] = Asset<AbilityBase>("frostbolt").Fill("m_spellUsedStatSO", Stat("frostboltUsed")).Fill("m_bIncludeInPlayerSpellStatTracking", false);
            foreach (string strArtifact in new[] { "amulet", "ring" })
            {
                // Each artifact gets its own collected stat and runs-finished stat, plus a drop
                // entry keyed "artifact NAME" whose drop points back to the artifact.
                dictArtifacts[strArtifact] = Asset<AbilityArtifact_SO>(strArtifact).Fill("m_collectedAmountStatSO", Stat(strArtifact + "Collected")).Fill("m_finishedDungeonRunStatSO", Stat(strArtifact + "RunsFinished"));
                dictDrops["artifact " + strArtifact] = new DropEntry().Fill("m_dropBase", Asset<ArtifactDrop>(strArtifact).Fill("m_selectedArtifactData", dictArtifacts[strArtifact]));
            }
            Consumable_SO potion = Asset<Consumable_SO>("potion").Fill("m_uniquelyPickedUpInDungeonStatSO", Stat("potionPickedUp"));
            dictDrops["consumable potion"] = new DropEntry().Fill("m_dropBase", Asset<ConsumableDrop>("potion").Fill("m_consumable", potion));
            // Only Challenge and Secret encounters exist here; a Combat encounter has no object.
            foreach (var eType in new[] { ELLEDEX.Encounter.Encounter.EncounterType.Challenge, ELLEDEX.Encounter.Encounter.EncounterType.Secret })
            {
                dictEncounters[eType.ToString().ToLower()] = Add<ELLEDEX.Encounter.Encounter>(eType.ToString()).Fill("m_eEncounterType", eType);
            }
            // Entering this floor changes the "floorsEntered" stat by 1.
            Floor = Asset<DungeonFloorData>("Floor").Fill("m_arModifyStatsOnEnter", new[] { new DungeonFloorStatData().Fill("m_statSO", Stat("floorsEntered")).Fill("m_iModifyBy", 1) });
            Dungeon = Add<DungeonGenerationManager>("DungeonGenerationManager");
            PlayerController = Add<PlayerEntityController>("PlayerEntityController");
            // The possession manager is given the single player controller.
            Add<EntityPossessionManager>("EntityPossessionManager").Fill("m_arPlayerControllers", new[] { PlayerController });

            // The database counts Basic and Special pieces only. Knight matches helmet_iron,
            // cape_red and crown_gold, which makes 3, and Wizard matches cape_red, hat_pointy and
            // robe_star, also 3. helmet_plain is Default and is never counted.
            CharacterCustomizatonDatabase database = Asset<CharacterCustomizatonDatabase>("CharacterCustomizatonDatabase").Fill("m_arScriptableObjects", new GuidScriptableObject[]
            {
                Piece("helmet_plain", Default, Knight | Wizard), Piece("helmet_iron", Basic, Knight), Piece("cape_red", Basic, Knight | Wizard),
                Piece("crown_gold", Special, Knight), Piece("hat_pointy", Basic, Wizard), Piece("robe_star", Special, Wizard)
            });
            Add<GameDatabaseLoader>("GameDatabaseLoader").Fill("m_arDatabases", new ScriptableObjectDatabase[] { database });

            // Keys are "PursuitName.Field" and match the LocalizedString keys that Pursuit builds
            // below.
            LocalizedString.LoadStringTable("Pursuits", new Dictionary<string, string>
            {
                ["Slayer.Name"] = "Slayer", ["Slayer.Description"] = "Defeat foes in your runs.",
                ["Slayer.ApparelUnlockText"] = "Each level unlocks knight apparel.", ["Slayer.MedalsAwardedText"] = "Medals for foes defeated",
                ["Seeker.Name"] = "Seeker", ["Seeker.Description"] = "Solve the dungeon's secrets.",
                ["Seeker.ApparelUnlockText"] = "Each level unlocks wizard apparel.", ["Seeker.MedalsAwardedText"] = "Medals for secrets solved"
            });
            // GetStat needs "foesDefeated" to be in liStats already, and of the code above only
            // the loop over the listener's stat fields can create it. Tier(1, 40) awards 40 points
            // once the stat reaches 1, and Tier(3, 120) awards 120 once it reaches 3.
            MedalBase_SO slayerMedal = Medal("Medal_FoesDefeated", "foesDefeated", Tier(1, 40), Tier(3, 120));
            MedalBase_SO seekerMedal = Medal("Medal_SecretsSolved", "secretsSolved", Tier(1, 60), Tier(2, 150));
            Listener.Fill("m_arMedals", new[] { slayerMedal, seekerMedal }).Fill("m_arGameplayPursuits", new[] { Pursuit("Slayer", slayerMedal, Knight), Pursuit("Seeker", seekerMedal, Wizard) });

            // Awake is sent last, after every field is filled, to each object in creation order.
            Send("Awake");
        }

        public void Send(string _strMessage)
        {
            foreach (GameObject gameObject in liObjects)
            {
                // SendMessage calls the method named by the string on the object's components.
                gameObject.SendMessage(_strMessage);
            }
        }

        /// <summary>Passes game time: sets the frame time and sends Update.</summary>
        public void Wait(float _fSeconds)
        {
            // The new frame time is set before Update is sent, so DungeonGenerationManager.Update
            // advances DungeonClock by exactly these seconds.
            Time.deltaTime = _fSeconds;
            Send("Update");
        }

        public void Hit(string _strEntity, EntityHealth.HealthType _eHealthType, float _fDamage)
        {
            // The event carries a single damage entry of one health type.
            DamageTakenOfType damage = new DamageTakenOfType { m_eHealthType = _eHealthType, m_fDamage = _fDamage };
            UnityEventManager<EntityEvent>.Instance.TriggerEvent(new EntityTakeDamageEvent { m_entitySender = dictEntities[_strEntity], m_arDamageTakenOfType = new[] { damage } });
        }

        /// <summary>Destroys the entity, with the effects of the named abilities on it.</summary>
        public void Kill(string _strEntity, EntityDestroyData.DestroyReason _eReason, params string[] _arAbilities)
        {
            Entity entity = dictEntities[_strEntity];
            // The entity's effect timeline is replaced by one entry per named ability. With no
            // ability names it is left empty, so the destroy event sees only these effects.
            List<EffectGroupRemovalData> liEffects = entity.SubComponent<EntityEffectHandler>().liEffectGroupRemovalTimeline;
            liEffects.Clear();
            liEffects.AddRange(_arAbilities.Select(_strAbility => new EffectGroupRemovalData(dictAbilities[_strAbility])));
            UnityEventManager<EntityEvent>.Instance.TriggerEvent(new EntityDestroyedEvent { m_entitySender = entity, m_destroyData = new EntityDestroyData { m_eDestroyReason = _eReason } });
        }

        public void Drop(string _strDrop, bool _bCanDropFromPool)
        {
            // The entry is wrapped as runtime drop data and raised in a one-element list.
            RuntimeDropData dropData = new RuntimeDropData { m_bCanDropFromPool = _bCanDropFromPool, Drop = dictDrops[_strDrop] };
            UnityEventManager<DropEvent>.Instance.TriggerEvent(new DropDataCreatedEvent { m_liDropData = new List<RuntimeDropData> { dropData } });
        }

        public void PickUp(string _strDrop)
        {
            // Picking up builds a DropObject around the entry's DropBase, the same asset that Drop
            // used.
            UnityEventManager<DropEvent>.Instance.TriggerEvent(new DropPickUpEvent { m_dropObject = new DropObject(dictDrops[_strDrop].DropBase) });
        }

        public void Complete(string _strEncounter)
        {
            UnityEventManager<EncounterEvent>.Instance.TriggerEvent(new EncounterCompletedEvent { m_encounter = dictEncounters[_strEncounter] });
        }

        /// <summary>
        /// First throws InvalidOperationException when no stat has the name.
        /// </summary>
        public GameplayStat_SO GetStat(string _strName) => liStats.First(_stat => _stat.name == _strName);

        /// <summary>The non-zero stats of the data, in the order they were created.</summary>
        public string strStats(StatTrackingData _stats)
        {
            // Null data prints "not loaded", and stats whose value is 0 are left out. When every
            // stat is 0 the result is an empty string.
            return _stats == null ? "not loaded" : string.Join(", ", liStats.Where(_stat => _stats.iGetStatValue(_stat) != 0).Select(_stat => $"{_stat.name} {_stats.iGetStatValue(_stat)}"));
        }

        /// <summary>
        /// The new object is recorded in liObjects before its component is added, so Send reaches
        /// it.
        /// </summary>
        private T Add<T>(string _strName) where T : Component, new()
        {
            GameObject gameObject = new GameObject(_strName);
            liObjects.Add(gameObject);
            return gameObject.AddComponent<T>();
        }

        private static T Asset<T>(string _strName) where T : ScriptableObject, new()
        {
            T asset = ScriptableObject.CreateInstance<T>();
            asset.name = _strName;
            // Assets deriving from GuidScriptableObject also get their name as GUID, so the ring's
            // GUID is "ring".
            return asset is GuidScriptableObject ? asset.Fill("m_strGuid", _strName) : asset;
        }

        private GameplayStat_SO Stat(string _strName)
        {
            liStats.Add(Asset<GameplayStat_SO>(_strName));
            // The new stat is registered and returned as the last element of the list.
            return liStats[^1];
        }

        /// <summary>
        /// The default id of -1 makes the entity a non-player.
        /// </summary>
        private void AddEntity(string _strName, EntityDataEnums.Affiliation _eAffiliation, int _iPlayerId = -1)
        {
            EntityDataSheet dataSheet = Asset<EntityDataSheet>(_strName).Fill("m_eAffiliation", _eAffiliation)
                .Fill("m_uniquelyEncounteredInDungeonStatSO", Stat(_strName + "Met")).Fill("m_destroyedInDungeonStatSO", Stat(_strName + "Destroyed"));
            dictEntities[_strName] = Add<Entity>(_strName).Fill("m_dataSheet", dataSheet).Fill("m_iPlayerId", _iPlayerId);
            // Kill and the "cast" command reach these handlers through SubComponent, which uses
            // GetComponent.
            dictEntities[_strName].gameObject.AddComponent<EntityEffectHandler>();
            dictEntities[_strName].gameObject.AddComponent<EntityAbilityHandler>();
        }

        private static CharacterCustomizationItemVariant_SO Piece(string _strName, CustomizationPieceType _eType, CustomizationStyleTag _eStyleTags)
        {
            return Asset<CharacterCustomizationItemVariant_SO>(_strName).Fill("m_eType", _eType).Fill("m_eStyleTags", _eStyleTags);
        }

        private static MedalTierData Tier(int _iRequiredStatValue, int _iPursuitPoints)
        {
            // The first argument is the stat value the tier needs, and the second is the pursuit
            // points it awards.
            return new MedalTierData().Fill("m_iRequiredStatValue", _iRequiredStatValue).Fill("m_iPursuitPoints", _iPursuitPoints);
        }

        private MedalBase_SO Medal(string _strName, string _strStat, params MedalTierData[] _arTiers)
        {
            // The medal watches an existing stat looked up by name, which must already exist.
            return Asset<MedalBase_SO>(_strName).Fill("m_statSO", GetStat(_strStat)).Fill("m_arMedalTiers", _arTiers);
        }

        private static GameplayPursuit_SO Pursuit(string _strName, MedalBase_SO _medalSO, CustomizationStyleTag _eStyleTag)
        {
            // The asset is named "Pursuit_" plus the short name, and is linked to its medal and to
            // one style tag.
            GameplayPursuit_SO pursuit = Asset<GameplayPursuit_SO>("Pursuit_" + _strName).Fill("m_associatedMedalSO", _medalSO).Fill("m_eAssociatedStyleTag", _eStyleTag);
            foreach (string strText in new[] { "Name", "Description", "ApparelUnlockText", "MedalsAwardedText" })
            {
                // This fills four localized fields, such as m_localizedName, with the key
                // "Slayer.Name" in the "Pursuits" table.
                pursuit.Fill("m_localized" + strText, new LocalizedString("Pursuits", $"{_strName}.{strText}"));
            }
            return pursuit;
        }
    }
}
