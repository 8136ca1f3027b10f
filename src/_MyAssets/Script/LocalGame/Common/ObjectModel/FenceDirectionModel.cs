/*
 * A named list of fence pieces, starting as an empty list.
 */
using System.Collections.Generic;

namespace Common.ObjectModel
{
    public class FenceDirectionModel
    {
        public string Name;
        public List<WorldObjectModel> Fence = new List<WorldObjectModel>();
    }
}
