using System;

namespace Fensavex.Framework.UI
{
    /// <summary>
    /// Cached description of one method: its name and the HandleEvent attributes placed on it.
    /// </summary>
    public class MethodInfoItem
    {
        /// <summary>
        /// Method name
        /// </summary>
        public string MethodName;
        /// <summary>
        /// Array of attributes assigned to the given method
        /// </summary>
        public HandleEventAttribute[] Attributes;
    }
}
