/*
 * Defines a pursuit asset and the runtime state that tracks progress on it. The asset holds
 * display settings, localized text, an associated medal and a points-per-level value, and derives
 * a level by dividing the medal's earned pursuit points by that value. RuntimePursuitData keeps
 * its own point and level counts, seeded from the asset by LoadPursuitLevel, and raises them as
 * points are added. Each level gained tries to unlock and save one random locked Basic or Special
 * customization piece carrying the pursuit's style tag. The constructor subscribes to a static
 * unlock event, so every instance must be disposed to remove that handler.
 */
using System;
using System.Collections.Generic;
using LB_Utility.Extensions;
using ELLEDEX.CharacterCreation;
using ELLEDEX.CharacterCreation.Items;
using ELLEDEX.PlayerProgression;
using ELLEDEX.SaveLoad;
using UnityEngine;
using UnityEngine.Localization;

namespace ELLEDEX.StatTrackingSystem.EventListener
{
    [CreateAssetMenu(fileName = "GameplayPursuit_", menuName = "StatTracking/Pursuit")]
    public class GameplayPursuit_SO : ScriptableObject
    {

        [SerializeField] private Sprite m_inProgressIcon;
        [SerializeField] private Sprite m_completedIcon;
        [SerializeField] private Color m_tooltipColor = Color.white;
        [SerializeField] private Color m_uiProgessBarColor = Color.white;
        [SerializeField] private LocalizedString m_localizedName;
        [SerializeField] private LocalizedString m_localizedDescription;
        [SerializeField] private LocalizedString m_localizedApparelUnlockText;
        [SerializeField] private LocalizedString m_localizedMedalsAwardedText;
   
        [SerializeField] private MedalBase_SO m_associatedMedalSO;

        [Min(0)]
        [SerializeField] private int m_iPursuitPointsPerLevel = 100;
        [SerializeField] private CustomizationStyleTag m_eAssociatedStyleTag;

        public Color TooltipColor => m_tooltipColor;

        public Color UiProgressBarColor => m_uiProgessBarColor;
        public Sprite InProgressIcon => m_inProgressIcon;
        public Sprite CompletedIcon => m_completedIcon;
        internal CustomizationStyleTag eAssociatedStyleTag => m_eAssociatedStyleTag;
        public MedalBase_SO AssociatedMedalSO => m_associatedMedalSO;
        public int iPursuitPointsPerLevel => m_iPursuitPointsPerLevel;

        /// <summary>
        /// Returns the localized name.
        /// </summary>
        public string strGetName()
        {
            return m_localizedName.GetLocalizedString();
        }

        /// <summary>
        /// Returns the localized description.
        /// </summary>
        public string strGetDescription()
        {
            return m_localizedDescription.GetLocalizedString();
        }

        /// <summary>
        /// Returns the localized apparel unlock text.
        /// </summary>
        public string strGetApparelUnlockText()
        {
            return m_localizedApparelUnlockText.GetLocalizedString();
        }

        /// <summary>
        /// Returns the localized medals awarded text.
        /// </summary>
        public string strGetMedalsAwardedText()
        {
            return m_localizedMedalsAwardedText.GetLocalizedString();
        }

        /// <summary>
        /// Integer division drops any partial level, so 250 earned points at 100 per level gives
        /// level 2.
        /// </summary>
        public int iGetPursuitLevel()
        {
            return m_associatedMedalSO.iGetEarnedPursuitPointsForMedal() / m_iPursuitPointsPerLevel;
        }

        /// <summary>
        /// Same result as the overload above, but also returns the medal's raw point total so a
        /// caller can seed both values from one lookup.
        /// </summary>
        public int iGetPursuitLevel(out int o_iPursuitPoints)
        {
            o_iPursuitPoints = m_associatedMedalSO.iGetEarnedPursuitPointsForMedal();
            return o_iPursuitPoints / m_iPursuitPointsPerLevel;
        }
    }

    /// <summary>
    /// Snapshot of one point award, holding progress and level before and after it, used to drive
    /// progress display.
    /// </summary>
    [Serializable]
    public struct PursuitProgressionData
    {
        public readonly float m_fLevelProgressBefore;
        public readonly float m_fLevelProgressAfter;
        public readonly int m_iLevelBefore;
        public readonly int m_iLevelAfter;
        /// <summary>
        /// Reference to the live runtime object, not a copy, so later awards change what it
        /// reports.
        /// </summary>
        public readonly RuntimePursuitData m_runtimePursuitData;

        public PursuitProgressionData(float fLevelProgressBefore, float fLevelProgressAfter, int iLevelBefore, int iLevelAfter, RuntimePursuitData _runtimePursuitData)
        {
            m_fLevelProgressBefore = fLevelProgressBefore;
            m_fLevelProgressAfter = fLevelProgressAfter;
            m_iLevelBefore = iLevelBefore;
            m_iLevelAfter = iLevelAfter;
            m_runtimePursuitData = _runtimePursuitData;
        }
    }

    /// <summary>
    /// Mutable per-session pursuit state; points and level start at zero until LoadPursuitLevel is
    /// called.
    /// </summary>
    public class RuntimePursuitData : IDisposable
    {
        private GameplayPursuit_SO m_pursuitSO;
        private int m_iEarnedPursuitPoints;
        private int m_iPursuitLevel;
        public int iUnlockedAssociatedCustomizationPieces { get; private set; }
        public int iTotalAssociatedCustomizationPieces { get; private set; }

        public GameplayPursuit_SO PursuitSO => m_pursuitSO;
        public int iEarnedPursuitPoints => m_iEarnedPursuitPoints;
        public int iPursuitLevel => m_iPursuitLevel;

        public RuntimePursuitData(GameplayPursuit_SO _pursuitSO)
        {
            m_pursuitSO = _pursuitSO;
            // The static event keeps this instance alive and calls it until Dispose removes the
            // handler.
            ProgressionSaveData.OnNonDefaultCustomizationPieceUnlocked += OnNonDefaultCustomizationPieceUnlocked;
        }

        public void LoadPursuitLevel()
        {
            // Overwrites both point and level fields from the medal's saved total.
            m_iPursuitLevel = m_pursuitSO.iGetPursuitLevel(out m_iEarnedPursuitPoints);
        }

        /// <summary>
        /// Counts a newly unlocked piece only if the database finds it, its style tags pass
        /// bHasFlag against this pursuit's tag, and its type is Basic or Special.
        /// </summary>
        private void OnNonDefaultCustomizationPieceUnlocked(string _strGUID)
        {
            var characterCustomizatonDB = GameDatabaseLoader.GetLoadedDatabase(Database.ScriptableObjectDatabaseType.CharacterCustomization) as CharacterCustomizatonDatabase;
            var characterCustomizationItemVariant_SO = characterCustomizatonDB.GetScriptableObject<CharacterCustomizationItemVariant_SO>(_strGUID);
            if(characterCustomizationItemVariant_SO == null)
            {
                return;
            }
            if (!((int)characterCustomizationItemVariant_SO.eStyleTags).bHasFlag((int)m_pursuitSO.eAssociatedStyleTag)) { return; }
            if(characterCustomizationItemVariant_SO.eType != CustomizationPieceType.Basic && characterCustomizationItemVariant_SO.eType != CustomizationPieceType.Special) { return; }

            iUnlockedAssociatedCustomizationPieces++;
        }

        /// <summary>
        /// Recounts unlocked and total matching pieces from the database, replacing any count built
        /// up by the unlock handler.
        /// </summary>
        public void LoadUnlockedCustizationPieces()
        {
            var (iAmountUnlockedBasicSpecial, iAmountTotalBasicSpecial) = (GameDatabaseLoader.GetLoadedDatabase(Database.ScriptableObjectDatabaseType.CharacterCustomization) as CharacterCustomizatonDatabase).GetUnlockedAndTotalBasicSpecialPiecesWithStyleTag(m_pursuitSO.eAssociatedStyleTag);
            iUnlockedAssociatedCustomizationPieces = iAmountUnlockedBasicSpecial;
            iTotalAssociatedCustomizationPieces = iAmountTotalBasicSpecial;
        }

        internal bool bOnMedalTierEarned(MedalTierData _medalTierData, List<PursuitProgressionData> _liPursuitProgression)
        {
            return bAddPursuitPoints(_medalTierData.iPursuitPoints, _liPursuitProgression);
        }

        /// <summary>
        /// Records progress and level from before and after the award, then appends one entry to
        /// the caller's list even when no level-up occurs.
        /// </summary>
        internal bool bAddPursuitPoints(int _iPursuitPoints, List<PursuitProgressionData> _liPursuitProgression)
        {
            var fProgressBeforeAddingPoints = fGetLevelProgress();
            var iPreviousLevel = m_iPursuitLevel;
            var bLevelUp = bAddPursuitPoints(_iPursuitPoints);
            // Progress is read again after the award, so this entry holds the updated level and
            // fraction.
            var pursuitProgressionData = new PursuitProgressionData(fProgressBeforeAddingPoints, fGetLevelProgress(), iPreviousLevel, m_iPursuitLevel, this); 
            _liPursuitProgression.Add(pursuitProgressionData);

            return bLevelUp;
        }

        /// <summary>
        /// Adds points and raises the level when the new total crosses one or more thresholds; it
        /// returns true only if the level rose. A zero or negative amount never lowers the level.
        /// </summary>
        internal bool bAddPursuitPoints(int _iPursuitPoints)
        {
            m_iEarnedPursuitPoints += _iPursuitPoints;
            
            // Check if level increased
            var iNewLevel = m_iEarnedPursuitPoints / m_pursuitSO.iPursuitPointsPerLevel;
            var iPreviousLevel = m_iPursuitLevel;
            var iLevelDeltaToNew = iNewLevel - iPreviousLevel;
            if (iLevelDeltaToNew > 0)
            {
                // Level up
                m_iPursuitLevel = iNewLevel;
                // One unlock attempt per level gained, so a jump of three levels tries three
                // unlocks.
                for (int i = 0; i < iLevelDeltaToNew; i++)
                {
                    UnlockCustomizationPieceOnLevelUp();
                }
                return true;
            }

            return false;
        }

        private void UnlockCustomizationPieceOnLevelUp()
        {
            // Get random, non-default, locked customization piece
            var strGUIDForLockedCustomizationPiece = (GameDatabaseLoader.GetLoadedDatabase(Database.ScriptableObjectDatabaseType.CharacterCustomization) as CharacterCustomizatonDatabase).strGetRandomLockedBasicOrSpecialCustomizationPieceWithTag(m_pursuitSO.eAssociatedStyleTag);
            
            // An empty or null result means no matching locked piece remains, so the level-up
            // grants nothing.
            if (!string.IsNullOrEmpty(strGUIDForLockedCustomizationPiece))
            {
                // Unlock
                ProgressionSaveData.UnlockNonDefaultCustomizationPiece(strGUIDForLockedCustomizationPiece, true);
                // Unlocked pieces are saved right after each unlock.
                ProgressionSaveData.SaveUnlockedCustomizationPieces();
            }
        }

        /// <summary>
        /// Fraction of the way through the current level, for example 430 points at level 4 with
        /// 100 per level gives 30 / 100 = 0.3. It can reach 1 or more if the level field is behind
        /// the points, as before LoadPursuitLevel runs.
        /// </summary>
        public float fGetLevelProgress()
        {
            var iPointsIntoLevel = m_iEarnedPursuitPoints - (m_iPursuitLevel * m_pursuitSO.iPursuitPointsPerLevel);
            return iPointsIntoLevel / (float) m_pursuitSO.iPursuitPointsPerLevel;
        }

        public void Dispose()
        {
            // Must run before the instance is discarded, or the static event keeps calling this
            // handler.
            ProgressionSaveData.OnNonDefaultCustomizationPieceUnlocked -= OnNonDefaultCustomizationPieceUnlocked;
        }
    }
}
