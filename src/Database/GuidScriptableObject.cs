using UnityEngine;

namespace ELLEDEX.Database
{
    /// <summary>
    /// An asset with a GUID that stays the same across sessions and saves.
    /// </summary>
    public class GuidScriptableObject : ScriptableObject
    {
        [SerializeField] private string m_strGuid;

        public string strGuid => m_strGuid;
    }
}
