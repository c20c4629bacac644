namespace Elrofen.Cameras.MikeAutomation.CoCon.Voting {
    /// <summary>
    /// One option that an agenda item offers for a vote.
    /// </summary>
    public class VotingOption {
    }
}
