using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace ELLEDEX.SaveLoad
{
    /// <summary>
    /// The player's unlocked customization pieces, saved as one GUID a line.
    /// </summary>
    public static class ProgressionSaveData
    {
        public static event Action<string> OnNonDefaultCustomizationPieceUnlocked;
        public static Action s_onPlayerProgressionInitialized;

        private static readonly HashSet<string> s_hashUnlockedCustomizationPieces = new HashSet<string>();
        private static List<string> s_liLockedNonDefaultCustomizationPieces = new List<string>();

        private static string strSaveFilePath => Path.Combine(Application.persistentDataPath, "UnlockedCustomizationPieces.txt");

        public static bool bIsCustomizationPieceUnlocked(string _strGuid) => s_hashUnlockedCustomizationPieces.Contains(_strGuid);

        /// <summary>
        /// Loads the saved unlocks, then tells that the player's progression is ready.
        /// </summary>
        public static void LoadPlayerProgression()
        {
            s_hashUnlockedCustomizationPieces.Clear();
            if (File.Exists(strSaveFilePath))
            {
                foreach (string strGuid in File.ReadAllLines(strSaveFilePath))
                {
                    UnlockNonDefaultCustomizationPiece(strGuid, false);
                }
            }
            s_onPlayerProgressionInitialized?.Invoke();
        }

        public static void UnlockNonDefaultCustomizationPiece(string _strGuid, bool _bInvokeEvent)
        {
            if (!s_hashUnlockedCustomizationPieces.Add(_strGuid))
            {
                return;
            }
            s_liLockedNonDefaultCustomizationPieces.Remove(_strGuid);
            if (_bInvokeEvent)
            {
                OnNonDefaultCustomizationPieceUnlocked?.Invoke(_strGuid);
            }
        }

        public static void SaveUnlockedCustomizationPieces()
        {
            File.WriteAllLines(strSaveFilePath, s_hashUnlockedCustomizationPieces);
        }

        public static void SetLockedNonDefaultCustomizationPiecesAfterLoading(List<string> _liLockedPieces)
        {
            s_liLockedNonDefaultCustomizationPieces = _liLockedPieces;
        }
    }
}
