/*
 * Holds one AgendaItem read from the JSON key AgendaItem.
 */
using Newtonsoft.Json;

namespace Elrofen.Cameras.MikeAutomation.CoCon.Voting {
    public class GetAgendaItemById {
        [JsonProperty("AgendaItem")]
        public AgendaItem AgendaItem { get; set; }
    }
}
