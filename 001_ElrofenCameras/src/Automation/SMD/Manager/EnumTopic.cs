/*
 * Seven subject areas, numbered 0 (System) to 6 (Voting) by order.
 */
namespace Elrofen.Cameras.Automation.SMD.Manager
{
    public enum EnumTopic
    {
        System,
        Meeting,
        Session,
        Discussion,
        Participant,
        Seat,
        Voting
    }
}
