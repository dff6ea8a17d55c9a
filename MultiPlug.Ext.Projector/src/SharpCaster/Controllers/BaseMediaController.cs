using System.Threading.Tasks;

namespace SharpCaster.Controllers
{
    /// <summary>
    /// Launches and stops one receiver app on the client's device.
    /// </summary>
    public class BaseMediaController
    {
        private readonly ChromeCastClient m_Client;
        private readonly string m_AppId;

        public BaseMediaController(ChromeCastClient theClient, string theAppId)
        {
            m_Client = theClient;
            m_AppId = theAppId;
        }

        public Task LaunchApplication()
        {
            return m_Client.ReceiverChannel.Write(new { type = "LAUNCH", appId = m_AppId, requestId = m_Client.NextRequestId() });
        }

        /// <summary>
        /// Stops the app's running session.
        /// </summary>
        public Task StopApplication()
        {
            return m_Client.ReceiverChannel.Write(new { type = "STOP", sessionId = m_Client.SessionId, requestId = m_Client.NextRequestId() });
        }
    }
}
