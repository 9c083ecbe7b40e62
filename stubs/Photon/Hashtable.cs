// Stand-in for Photon PUN classic / ExitGames.Client.Photon (Photon's own Hashtable, used for room and player properties).
using System.Collections.Generic;

namespace ExitGames.Client.Photon
{
    /// <summary>
    /// Photon's Hashtable: a dictionary whose indexer gives null for a missing key instead of throwing.
    /// </summary>
    public class Hashtable : Dictionary<object, object>
    {
        public new object this[object key]
        {
            get
            {
                object value;
                return TryGetValue(key, out value) ? value : null;
            }
            set { base[key] = value; }
        }
    }
}
