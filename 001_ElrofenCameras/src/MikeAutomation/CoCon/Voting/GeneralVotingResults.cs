/*
 * Pairs an integer id with one VotingResults object, each bound to the JSON key of the same name.
 */
using Newtonsoft.Json;

namespace Elrofen.Cameras.MikeAutomation.CoCon.Voting {
    public class GeneralVotingResults {
        [JsonProperty("Id")]
        public int Id { get; set; }

        [JsonProperty("VotingResults")]
        public VotingResults VotingResults { get; set; }
    }
}
