/*
 * Holds three integer counts read from the JSON keys Present, Voted and Register; any key missing
 * from the JSON leaves its count at zero.
 */
using Newtonsoft.Json;

namespace Elrofen.Cameras.MikeAutomation.CoCon.Voting {
    public class AuthorityAssigned {
        [JsonProperty("Present")]
        public int Present { get; set; }

        [JsonProperty("Voted")]
        public int Voted { get; set; }

        [JsonProperty("Register")]
        public int Register { get; set; }
    }
}
