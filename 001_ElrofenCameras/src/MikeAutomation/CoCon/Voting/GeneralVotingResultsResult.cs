/*
 * Outer JSON envelope whose only member is a GeneralVotingResults object under that key.
 */
using Newtonsoft.Json;

namespace Elrofen.Cameras.MikeAutomation.CoCon.Voting {
    public class GeneralVotingResultsResult {
        [JsonProperty("GeneralVotingResults")]
        public GeneralVotingResults GeneralVotingResults { get; set; }
    }
}
