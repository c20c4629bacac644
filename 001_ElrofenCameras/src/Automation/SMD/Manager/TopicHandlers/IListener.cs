/*
 * Contract for a handler that receives each Activity through ProcessRequest.
 */
namespace Elrofen.Cameras.Automation.SMD.Manager.TopicHandlers
{
    public interface IListener
    {
        void ProcessRequest(Activity activity);
    }
}
