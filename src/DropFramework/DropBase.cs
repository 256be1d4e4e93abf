/*
 * The base of drop assets; each subclass states its own drop type.
 */
using UnityEngine;

namespace ELLEDEX.DropFramework
{
    public abstract class DropBase : ScriptableObject
    {
        public abstract DropEntry.DropType eDropType { get; }
    }
}
