/*
 * Outer JSON envelope whose only member is the IndividualVotingResults object under that key.
 */
using Newtonsoft.Json;

namespace Elrofen.Cameras.MikeAutomation.CoCon.Voting {
    public class IndividualVotingResultsResult {
        [JsonProperty("IndividualVotingResults")]
        public IndividualVotingResults IndividualVotingResults { get; set; }
    }
}
