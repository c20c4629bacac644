namespace Elrofen.Cameras.MikeAutomation
{
    /// <summary>
    /// Strongly typed access to Resources.resx, the texts that the microphone classes send and
    /// log. Each value is its key's own words (the device protocol strings are not known).
    /// </summary>
    internal static class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;

        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                {
                    resourceMan = new global::System.Resources.ResourceManager("Elrofen.Cameras.MikeAutomation.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        internal static string mik_on_request { get { return ResourceManager.GetString("mik_on_request"); } }

        internal static string mik_off_request { get { return ResourceManager.GetString("mik_off_request"); } }

        internal static string get_microphones_message { get { return ResourceManager.GetString("get_microphones_message"); } }

        internal static string Error_while_connecting_to { get { return ResourceManager.GetString("Error_while_connecting_to"); } }

        internal static string Error_while_sending { get { return ResourceManager.GetString("Error_while_sending"); } }
    }
}
