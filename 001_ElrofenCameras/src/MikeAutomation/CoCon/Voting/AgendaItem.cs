/*
 * Holds one agenda entry as Json.NET reads it from JSON, with each property bound to the key of
 * the same name.
 */
using Newtonsoft.Json;

namespace Elrofen.Cameras.MikeAutomation.CoCon.Voting {
    public class AgendaItem {
        [JsonProperty("VotingOptions")]
        public VotingOption[] VotingOptions { get; set; }

        [JsonProperty("Id")]
        public string Id { get; set; }

        [JsonProperty("Title")]
        public string Title { get; set; }

        [JsonProperty("Description")]
        public string Description { get; set; }

        [JsonProperty("Type")]
        public string Type { get; set; }

        [JsonProperty("State")]
        public string State { get; set; }

        /// <summary>
        /// Children have this same shape, so entries nest as a tree; if the key is missing from the
        /// JSON, this stays null.
        /// </summary>
        [JsonProperty("Children")]
        public AgendaItem[] Children { get; set; }
    }
}
