namespace Elrofen.Cameras.MikeAutomation.CoCon.Voting {
    /// <summary>
    /// The overall results of one voting.
    /// </summary>
    public class VotingResults {
    }
}
