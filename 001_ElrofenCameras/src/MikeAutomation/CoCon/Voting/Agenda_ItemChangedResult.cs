/*
 * Pairs a meeting number with one changed agenda entry, read from the underscored JSON key
 * Agenda_ItemChanged.
 */
using Newtonsoft.Json;

namespace Elrofen.Cameras.MikeAutomation.CoCon.Voting {
    public class Agenda_ItemChangedResult {
        [JsonProperty("MeetingId")]
        public int MeetingId { get; set; }

        [JsonProperty("Agenda_ItemChanged")]
        public AgendaItem AgendaItemChanged { get; set; }
    }
}
