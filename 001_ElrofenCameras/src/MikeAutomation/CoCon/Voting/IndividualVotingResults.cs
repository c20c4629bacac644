using Newtonsoft.Json;

namespace Elrofen.Cameras.MikeAutomation.CoCon.Voting {
    /// <summary>
    /// Unlike GeneralVotingResults, here VotingResults is an array of VotingResult entries, paired
    /// with an integer id.
    /// </summary>
    public class IndividualVotingResults {
        [JsonProperty("Id")]
        public int Id { get; set; }

        [JsonProperty("VotingResults")]
        public VotingResult[] VotingResults { get; set; }
    }
}
