/*
 * Exposes one shared, static map from each ToolCommand to a string.
 */
using System.Collections.Generic;


namespace Core
{
    public partial class StringLookup
    {
        /// <summary>
        /// Starts null until something assigns it, so read it only after setup.
        /// </summary>
        public static Dictionary<ToolCommand, string> ValuesByKey;
    }
}
