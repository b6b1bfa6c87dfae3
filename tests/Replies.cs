/*
 * Gives the JSON replies a typed shape and runs the tests one at a time, because they share one
 * static login session. A single Reply serves every list call; members a reply lacks stay null.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>The reply type a host program hands to the list calls; one for every list of the back-end.</summary>
    [DataContract]
    public class Reply
    {
        [DataMember] public string q_result { get; set; }
        [DataMember] public string total { get; set; }
        [DataMember] public List<Entry> data { get; set; }
        [DataMember] public List<Entry> notices { get; set; }
        [DataMember] public List<Entry> bulletins { get; set; }
        [DataMember] public string update { get; set; }
    }

    [DataContract]
    public class Entry
    {
        /// <summary>
        /// Entry likewise merges the fields of servers, logs and messages; DataMember names are the
        /// JSON keys.
        /// </summary>
        [DataMember] public string server_id { get; set; }
        [DataMember] public string alias { get; set; }
        [DataMember] public string icon { get; set; }
        [DataMember] public string user_name { get; set; }
        [DataMember] public string hostname { get; set; }
        [DataMember] public string time { get; set; }
    }
}
