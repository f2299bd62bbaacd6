using System;
using System.Collections.Generic;

namespace Core
{
    public partial class StringLookup
    {
        /// <summary>
        /// The icon art is not part of this source: every key maps to the same blank 24x24 PNG
        /// placeholder.
        /// </summary>
        private const string BlankIcon = "iVBORw0KGgoAAAANSUhEUgAAABgAAAAYCAYAAADgdz34AAAAGElEQVR42u3BAQ0AAADCoPdP7ewBFAAANwkYAAEY02pdAAAAAElFTkSuQmCC";

        static StringLookup()
        {
            ValuesByKey = new Dictionary<ToolCommand, string>();
            foreach (ToolCommand key in Enum.GetValues(typeof(ToolCommand))) ValuesByKey[key] = BlankIcon;
        }
    }
}
