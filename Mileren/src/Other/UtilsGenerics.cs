using System.Collections.Generic;
using System.Linq;

namespace Mileren.Other
{
    public class UtilsGenerics
    {
        /// <summary>
        /// A new list holding the first list's items followed by the second's; a null second list
        /// adds nothing.
        /// </summary>
        public static IList<T> AddRange<T>(IList<T> first, IList<T> second)
        {
            return first.Concat(second ?? new List<T>()).ToList();
        }
    }
}
