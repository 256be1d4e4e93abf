// The example: builds the scene, then turns each line of standard input into one call of the game
// and prints what the game computed.
using System;
using System.Collections.Generic;
using System.Globalization;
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
using Example;
using LB_Utility.Unity.EventManager;

// Setting the invariant culture makes float.Parse read "2.5" with a dot on any machine, and makes
// the ":0.00" formats below print a dot.
CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
// Each start of the program creates a new, empty temporary folder and passes it to Scene as
// Application.persistentDataPath.
Scene scene = new Scene(Directory.CreateTempSubdirectory("elledex-example").FullName);
Entity player = scene.dictEntities["player"];
// This tracks whether LoadLifetimeStats has run. The second and later "menu" or "dungeon" commands
// dispose the loaded stats before loading them again.
bool bLifetimeStatsLoaded = false;
// The floor of the dungeon being played: 0 after a run stops or the last floor is finished.
int iFloorIndex = 0;

// The run's stats are always printed. Discarded runs and tutorial runs stop there, while other
// runs also print their earned medal tiers and each entry of
// StatTrackingEventListener.liProgressedPursuits.
scene.Tracker.OnStatTrackingStopped += (_runStats, _bDiscardStats) =>
{
    Console.WriteLine("run: " + scene.strStats(_runStats));
    if (_bDiscardStats || GameStateManager.bInTutorial)
    {
        return;
    }
    Console.WriteLine("medal tiers: " + string.Join(", ", _runStats.liEarnedMedalTiers.Select(_tier => $"{_tier.iPursuitPoints} points (needs {_tier.iRequiredStatValue})")));
    foreach (PursuitProgressionData progression in StatTrackingEventListener.liProgressedPursuits)
    {
        RuntimePursuitData pursuit = progression.m_runtimePursuitData;
        Console.WriteLine($"{pursuit.PursuitSO.strGetName()}: level {progression.m_iLevelBefore} -> {progression.m_iLevelAfter}, progress {progression.m_fLevelProgressBefore:0.00} -> {progression.m_fLevelProgressAfter:0.00}, pieces {pursuit.iUnlockedAssociatedCustomizationPieces}/{pursuit.iTotalAssociatedCustomizationPieces}");
    }
};
// This prints the lifetime stats every time the tracker reports them as updated.
scene.Tracker.OnRuntimeDataUpdated += _lifetimeStats => Console.WriteLine("lifetime: " + scene.strStats(_lifetimeStats));

string strLine;
// ReadLine returns null at the end of input, which ends the loop and the program.
while ((strLine = Console.ReadLine()) != null)
{
    // Splitting drops empty words, so "  hit  physical 5 " becomes ["hit", "physical", "5"].
    string[] arWords = strLine.Split(' ', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
    // Blank lines and lines starting with '#' are skipped, so input files can hold comments.
    if (arWords.Length == 0 || arWords[0].StartsWith('#'))
    {
        continue;
    }
    // The command is echoed in its normalized form, with single spaces between words.
    Console.WriteLine("> " + string.Join(' ', arWords));
    try
    {
        if (!bRunCommand(arWords))
        {
            Console.WriteLine("unknown command: " + arWords[0]);
        }
    }
    catch (Exception exception) when (exception is KeyNotFoundException or IndexOutOfRangeException or FormatException or ArgumentException)
    {
        // A missing word throws IndexOutOfRangeException, an unknown name throws
        // KeyNotFoundException, a bad number throws FormatException, and an unknown enum name
        // throws ArgumentException. Each of these is reported, and the loop goes on; any other
        // exception ends the program.
        Console.WriteLine("unknown name or amount: " + string.Join(' ', arWords.Skip(1)));
    }
}

// Runs one command and returns false only when the first word matches no case.
bool bRunCommand(string[] _arWords)
{
    switch (_arWords[0])
    {
        case "menu":
        case "dungeon":
            // Both commands set the game state and reload lifetime stats, but only "dungeon" also
            // loads player progression.
            GameStateManager.eGameState = _arWords[0] == "menu" ? GameStateManager.GameState.Menu : GameStateManager.GameState.OnFloor;
            if (bLifetimeStatsLoaded)
            {
                scene.Tracker.DisposeLifetimeStats();
            }
            scene.Tracker.LoadLifetimeStats();
            bLifetimeStatsLoaded = true;
            if (_arWords[0] == "dungeon")
            {
                ProgressionSaveData.LoadPlayerProgression();
            }
            break;
        // Any word other than "on" turns the tutorial off.
        case "tutorial": GameStateManager.bInTutorial = _arWords[1] == "on"; break;
        case "start": scene.Tracker.StartStatTracking(); break;
        case "pause": scene.Tracker.PauseStatTracking(); break;
        case "stop":
            // "stop win" passes true as the first argument and "stop discard" passes true as the
            // second; any other word passes false for both. The floor index is reset so that the
            // next "floor" restarts the dungeon clock.
            scene.Tracker.StopStatTracking(_arWords[1] == "win", _arWords[1] == "discard");
            iFloorIndex = 0;
            break;
        // The post-increment passes 0 on the first "floor", which restarts DungeonClock, then 1, 2
        // and so on.
        case "floor": scene.Dungeon.StartFloor(scene.Floor, iFloorIndex++); break;
        // The encounter type is parsed ignoring case, so "room challenge" gives Challenge. The
        // command only sets the current room.
        case "room": scene.Dungeon.EnterRoom(new DungeonRoomSlot(Enum.Parse<DungeonEncounterType>(_arWords[1], true))); break;
        case "finish":
            // "finish next" keeps the floor index climbing, while any other word ends the dungeon
            // and resets the index to 0.
            scene.Dungeon.FinishFloor(_arWords[1] == "next");
            if (_arWords[1] != "next")
            {
                iFloorIndex = 0;
            }
            break;
        case "wait": scene.Wait(float.Parse(_arWords[1])); break;
        // A drop key is two words, such as "drop artifact amulet". Any fourth word sets
        // m_bCanDropFromPool to false, for example "drop consumable potion x".
        case "drop": scene.Drop(_arWords[1] + " " + _arWords[2], _arWords.Length < 4); break;
        case "pickup": scene.PickUp(_arWords[1] + " " + _arWords[2]); break;
        case "encounter": scene.Complete(_arWords[1]); break;
        case "meet": scene.dictEntities[_arWords[1]].OnEncounteredInDungeon(); break;
        // The health type name is parsed ignoring case; the damage always goes to the player.
        case "hit": scene.Hit("player", Enum.Parse<EntityHealth.HealthType>(_arWords[1], true), float.Parse(_arWords[2])); break;
        case "heal":
            // "heal" and "shield" raise their events directly, with the player as sender.
            UnityEventManager<EntityEvent>.Instance.TriggerEvent(new EntityHitpointModifiedEvent { m_entitySender = player, m_fActualModifyAmount = float.Parse(_arWords[1]) });
            break;
        case "shield":
            UnityEventManager<EntityEvent>.Instance.TriggerEvent(new EntityGainedShieldEvent { m_entitySender = player, m_fShieldAmountGained = float.Parse(_arWords[1]) });
            break;
        case "kill":
            // "soul" is shorthand for SoulDefeat, and other words are parsed as DestroyReason
            // names ignoring case. Skip(3).Take(1) passes at most one ability, so "kill slime soul
            // fireball" gives ["fireball"] and any further words are ignored.
            EntityDestroyData.DestroyReason eReason = Enum.Parse<EntityDestroyData.DestroyReason>(_arWords[2] == "soul" ? "SoulDefeat" : _arWords[2], true);
            scene.Kill(_arWords[1], eReason, _arWords.Skip(3).Take(1).ToArray());
            break;
        case "cast":
            // The caster is the entity named by the third word, or the player when no third word
            // is given.
            Entity caster = _arWords.Length > 2 ? scene.dictEntities[_arWords[2]] : player;
            caster.SubComponent<EntityAbilityHandler>().OnAbilityFinished(scene.dictAbilities[_arWords[1]]);
            break;
        case "gold": scene.PlayerController.ModifyResource(ResourceType.Gold, int.Parse(_arWords[1])); break;
        case "xp": scene.PlayerController.ModifyResource(ResourceType.Experience, int.Parse(_arWords[1])); break;
        case "credits": scene.PlayerController.ModifyResource(ResourceType.Credits, int.Parse(_arWords[1])); break;
        // The artifact is appended without a check, so equipping the same one twice adds it twice.
        case "equip": scene.PlayerController.PlayerArtifactData.m_liActiveArtifacts.Add(scene.dictArtifacts[_arWords[1]]); break;
        case "imprint": scene.PlayerController.PlayerArtifactData.ImprintedArtifact = scene.dictArtifacts[_arWords[1]]; break;
        case "cheat-max": scene.Listener.CheatMaxAllPursuits(); break;
        case "cheat-add": scene.Listener.CheatAddPursuitPoints(_arWords[1], int.Parse(_arWords[2])); break;
        case "pursuits":
            foreach (RuntimePursuitData pursuit in scene.Listener.arRuntimePursuitData)
            {
                GameplayPursuit_SO pursuitSO = pursuit.PursuitSO;
                Console.WriteLine($"{pursuitSO.strGetName()}: {pursuitSO.strGetDescription()} {pursuitSO.strGetApparelUnlockText()} {pursuitSO.strGetMedalsAwardedText()}.");
                Console.WriteLine($"  level {pursuit.iPursuitLevel}, {pursuit.iEarnedPursuitPoints} points, progress {pursuit.fGetLevelProgress():0.00}, pieces {pursuit.iUnlockedAssociatedCustomizationPieces}/{pursuit.iTotalAssociatedCustomizationPieces}");
            }
            break;
        case "stats": Console.WriteLine("lifetime: " + scene.strStats(scene.Tracker.LifeTimeStats)); break;
        // Returning false here makes the caller print "unknown command".
        default: return false;
    }
    return true;
}
