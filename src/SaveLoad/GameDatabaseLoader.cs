using System.Collections.Generic;
using ELLEDEX.Database;
using UnityEngine;

namespace ELLEDEX.SaveLoad
{
    /// <summary>
    /// Registers the serialized databases at start so that they can be found by type.
    /// </summary>
    public class GameDatabaseLoader : MonoBehaviour
    {
        private static readonly Dictionary<ScriptableObjectDatabaseType, ScriptableObjectDatabase> s_dictLoadedDatabases = new Dictionary<ScriptableObjectDatabaseType, ScriptableObjectDatabase>();

        [SerializeField] private ScriptableObjectDatabase[] m_arDatabases;

        void Awake()
        {
            foreach (ScriptableObjectDatabase database in m_arDatabases)
            {
                s_dictLoadedDatabases[database.eDatabaseType] = database;
            }
        }

        public static ScriptableObjectDatabase GetLoadedDatabase(ScriptableObjectDatabaseType _eType)
        {
            return s_dictLoadedDatabases.TryGetValue(_eType, out ScriptableObjectDatabase database) ? database : null;
        }
    }
}
