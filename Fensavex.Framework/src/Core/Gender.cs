using System;

namespace Fensavex.Framework.Core
{
    /// <summary>
    /// Define gender (or none) for player logic purposes
    /// </summary>
    [Serializable]
    public enum Gender
    {
        /// <summary>
        /// Marked serializable so gender values can be stored with player data.
        /// </summary>
        None,       // no gender
        Male,       // male
        Female,     // female
    }
}
