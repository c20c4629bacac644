namespace Elrofen.Cameras.Automation.SMD.Manager.TopicHandlers
{
    /// <summary>
    /// One activity handed to a topic listener.
    /// </summary>
    public class Activity
    {
    }
}
