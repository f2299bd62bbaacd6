/*
 * Orders pack items by width plus height, largest first, so 8 sorts before 5.
 */
using System.Collections.Generic;

namespace Core
{
    public class PackItemComparer : IComparer<PackItem>
    {
        public int Compare(PackItem x, PackItem y)
        {
            float size = x.width + x.height;
            return (y.width + y.height).CompareTo(size);
        }
    }
}
