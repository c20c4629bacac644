namespace Elrofen.Cameras.MikeAutomation.CoCon.Voting {
    /// <summary>
    /// One delegate's result in a voting.
    /// </summary>
    public class VotingResult {
    }
}
