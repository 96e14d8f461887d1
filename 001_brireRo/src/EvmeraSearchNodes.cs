using System.Collections.Generic;

namespace brireRo
{
    /// <summary>
    /// One search result: a copy of a quick-scan or deep-scan node (identity 1 or 2) with the
    /// results listed under a root in _ChildrenDeep.
    /// </summary>
    public class EvmeraSearchNodes : EvmeraPerson
    {
        public List<EvmeraSearchNodes> _ChildrenDeep = new List<EvmeraSearchNodes>();
    }
}
