/*
 * Outer JSON envelope holding a GetAgendaItemById object, which in turn holds the agenda item.
 */
using Newtonsoft.Json;

namespace Elrofen.Cameras.MikeAutomation.CoCon.Voting {
    public class GetAgendaItemByIdResult {
        [JsonProperty("GetAgendaItemById")]
        public GetAgendaItemById GetAgendaItemById { get; set; }
    }
}
