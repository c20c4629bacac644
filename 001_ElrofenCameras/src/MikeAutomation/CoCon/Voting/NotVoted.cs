/*
 * Pairs an integer count with a float weight, read from the JSON keys Count and Weight.
 */
using Newtonsoft.Json;

namespace Elrofen.Cameras.MikeAutomation.CoCon.Voting {
    public class NotVoted {
        [JsonProperty("Count")]
        public int Count { get; set; }

        [JsonProperty("Weight")]
        public float Weight { get; set; }
    }
}
