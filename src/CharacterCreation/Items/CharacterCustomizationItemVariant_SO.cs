using System;
using ELLEDEX.Database;
using UnityEngine;

namespace ELLEDEX.CharacterCreation.Items
{
    [Flags]
    public enum CustomizationStyleTag
    {
        None = 0,
        Knight = 1 << 0,
        Wizard = 1 << 1
    }

    public enum CustomizationPieceType
    {
        Default,
        Basic,
        Special
    }

    /// <summary>
    /// One variant of a customization item, with its style tags and how it is unlocked.
    /// </summary>
    [CreateAssetMenu(fileName = "CustomizationItemVariant_", menuName = "CharacterCreation/Item Variant")]
    public class CharacterCustomizationItemVariant_SO : GuidScriptableObject
    {
        [SerializeField] private CustomizationStyleTag m_eStyleTags;
        [SerializeField] private CustomizationPieceType m_eType;

        public CustomizationStyleTag eStyleTags => m_eStyleTags;
        public CustomizationPieceType eType => m_eType;
    }
}
