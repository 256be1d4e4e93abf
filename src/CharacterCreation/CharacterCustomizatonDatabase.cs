using System.Collections.Generic;
using System.Linq;
using ELLEDEX.CharacterCreation.Items;
using ELLEDEX.Database;
using ELLEDEX.SaveLoad;
using LB_Utility.Extensions;
using UnityEngine;

namespace ELLEDEX.CharacterCreation
{
    [CreateAssetMenu(fileName = "CharacterCustomizatonDatabase", menuName = "Database/Character Customization")]
    public class CharacterCustomizatonDatabase : ScriptableObjectDatabase
    {
        public override ScriptableObjectDatabaseType eDatabaseType => ScriptableObjectDatabaseType.CharacterCustomization;

        /// <summary>
        /// The Basic and Special pieces whose tags contain the tag; None gives all of them.
        /// </summary>
        private IEnumerable<CharacterCustomizationItemVariant_SO> NonDefaultPiecesWithStyleTag(CustomizationStyleTag _eStyleTag)
        {
            return m_arScriptableObjects.OfType<CharacterCustomizationItemVariant_SO>().Where(_piece => _piece.eType != CustomizationPieceType.Default && ((int)_piece.eStyleTags).bHasFlag((int)_eStyleTag));
        }

        private static List<string> GetLockedGuids(IEnumerable<CharacterCustomizationItemVariant_SO> _pieces)
        {
            return _pieces.Select(_piece => _piece.strGuid).Where(_strGuid => !ProgressionSaveData.bIsCustomizationPieceUnlocked(_strGuid)).ToList();
        }

        /// <summary>
        /// Counts the Basic and Special pieces whose tags contain the tag: unlocked, and in all.
        /// </summary>
        public (int, int) GetUnlockedAndTotalBasicSpecialPiecesWithStyleTag(CustomizationStyleTag _eStyleTag)
        {
            List<CharacterCustomizationItemVariant_SO> liPieces = NonDefaultPiecesWithStyleTag(_eStyleTag).ToList();
            return (liPieces.Count - GetLockedGuids(liPieces).Count, liPieces.Count);
        }

        /// <summary>
        /// Returns a random locked Basic or Special piece with the tag, or null when none is left.
        /// </summary>
        public string strGetRandomLockedBasicOrSpecialCustomizationPieceWithTag(CustomizationStyleTag _eStyleTag)
        {
            List<string> liLockedGuids = GetLockedGuids(NonDefaultPiecesWithStyleTag(_eStyleTag));
            return liLockedGuids.Count == 0 ? null : liLockedGuids[Random.Range(0, liLockedGuids.Count)];
        }

        public List<string> GetGUIDsOfLockedPieces()
        {
            return GetLockedGuids(NonDefaultPiecesWithStyleTag(CustomizationStyleTag.None));
        }
    }
}
