using System;
using System.Collections.Generic;
using UnityEngine;

namespace ELLEDEX.DropFramework
{
    public class DropEvent
    {
    }

    public class DropDataCreatedEvent : DropEvent
    {
        public List<RuntimeDropData> m_liDropData;
    }

    public class DropPickUpEvent : DropEvent
    {
        public DropObject m_dropObject;
    }

    /// <summary>
    /// A drop rolled at run time, and whether it came from the drop pool.
    /// </summary>
    public class RuntimeDropData
    {
        public bool m_bCanDropFromPool;
        public DropEntry Drop;
    }

    /// <summary>
    /// A dropped item lying in the dungeon.
    /// </summary>
    public class DropObject
    {
        public DropBase DropBase { get; }

        public DropObject(DropBase _dropBase)
        {
            DropBase = _dropBase;
        }
    }

    /// <summary>
    /// An entry of a drop table.
    /// </summary>
    [Serializable]
    public class DropEntry
    {
        public enum DropType
        {
            Artifact,
            Consumable
        }

        [SerializeField] private DropBase m_dropBase;

        public DropBase DropBase => m_dropBase;
        public DropType eDropType => m_dropBase.eDropType;
    }
}
