using RSG;
using System;
using UnityEngine;

namespace CyveTix.Game.Version
{
    /** How a version if compared */
    public enum VersionCompare
    {
        /// <summary>
        /// Implicit values run from 0 to 4. Append new members to keep them stable.
        /// </summary>
        Older,
        OlderOrEqual,
        Equal,
        Newer,
        NewerOrEqual,
    }
}
