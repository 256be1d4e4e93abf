using UnityEngine;

namespace ELLEDEX.Database
{
    public enum ScriptableObjectDatabaseType
    {
        CharacterCustomization
    }

    /// <summary>
    /// A set of assets found by their GUID.
    /// </summary>
    public abstract class ScriptableObjectDatabase : ScriptableObject
    {
        [SerializeField] protected GuidScriptableObject[] m_arScriptableObjects;

        public abstract ScriptableObjectDatabaseType eDatabaseType { get; }

        /// <summary>
        /// Returns the asset with the GUID, or null when it is absent or of another type.
        /// </summary>
        public T GetScriptableObject<T>(string _strGuid) where T : GuidScriptableObject
        {
            foreach (GuidScriptableObject scriptableObject in m_arScriptableObjects)
            {
                if (scriptableObject.strGuid == _strGuid)
                {
                    return scriptableObject as T;
                }
            }
            return null;
        }
    }
}
