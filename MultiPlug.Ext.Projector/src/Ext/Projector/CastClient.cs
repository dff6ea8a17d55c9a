/*
 * Keeps one Chromecast device's settings and drives its connection. Pair stores the device
 * address, and TryConnect opens the link or reloads the app URL. The ConnectedChanged handler
 * launches the receiver app, or drops the client on disconnect. Properties returns the shared
 * ChromecastView itself, so Pair and Update write into that same object. A null m_client means the
 * next connect attempt builds a fresh one through NewClient.
 */
using MultiPlug.Ext.Projector.Models;
using SharpCaster;
using SharpCaster.Controllers;
using SharpCaster.Models;
using System;
using System.Runtime.Serialization;
using System.Threading.Tasks;

namespace MultiPlug.Ext.Projector
{
    public class CastClient : Base.MultiPlugBase
    {
        private ChromeCastClient m_client = new ChromeCastClient();

        /// <summary>
        /// Created once per connection in ChromeCastClient_Connected and cleared on disconnect or
        /// re-pair; its presence marks the receiver app as launched.
        /// </summary>
        private BaseMediaController _controller = null;

        private ChromecastView m_Data;

        public string Guid
        {
            get
            {
                return m_Data.Guid;
            }
        }

        public string Name
        {
            get
            {
                return m_Data.Name;
            }
        }

        public bool AutoConnect
        {
            get
            {
                return m_Data.AutoConnect;
            }
        }

        /// <summary>
        /// Empty string until paired; CastDiscovery compares this against the host taken from
        /// discovery replies.
        /// </summary>
        public string IpAddress
        {
            get
            {
                if(Properties.DeviceUri == null)
                {
                    return "";
                }
                return Properties.DeviceUri.Host;
            }
        }

        [DataMember]
        public ChromecastView Properties
        {
            get
            {
                return m_Data;
            }
        }

        public string AppUrl
        {
            get
            {
                return m_Data.App;
            }
        }

        public CastClient(ChromecastView theData)
        {
            m_Data = theData;
            m_client.ConnectedChanged += ChromeCastClient_Connected;
        }

        /// <summary>
        /// Only AutoConnect and App are taken from the update. Turning AutoConnect off disconnects.
        /// Turning it on or changing App retries the connection, and with AutoConnect off that
        /// retry just stops the running app.
        /// </summary>
        public void Update(ChromecastView theUpdatedData)
        {
            bool TestConnection = false;
            bool Disconnect = false;

            if(theUpdatedData.AutoConnect != m_Data.AutoConnect)
            {
                // AutoConnect still reads the old value here because m_Data is only written below.
                if(AutoConnect && !theUpdatedData.AutoConnect)
                {
                    Disconnect = true;
                }
                else
                {
                    TestConnection = true;
                }
                m_Data.AutoConnect = theUpdatedData.AutoConnect;
            }
            if(theUpdatedData.App != m_Data.App)
            {
                m_Data.App = theUpdatedData.App;
                TestConnection = true;
            }

            if(Disconnect)
            {
                this.Disconnect();
            }

            if(TestConnection)
            {
                Task.Run(() => TryConnect());
            }
        }

        /// <summary>
        /// A device counts as paired once it has a DeviceUri, whether or not it is connected.
        /// </summary>
        public bool Paired()
        {
            return Properties.DeviceUri != null;
        }

        public void Pair(Chromecast chromecast)
        {
            if (Paired())
            {
                return;
            }
            Properties.Name = chromecast.FriendlyName;
            Properties.DeviceUri = chromecast.DeviceUri;
            // Cleared so the next connection launches the app again through the connect handler.
            _controller = null;
            NewClient();
            Core.Instance.LogAppendLine("Paired to " + Properties.Name);
            Task.Run(() => TryConnect());
        }

        private async void TryConnect()
        {
            // Needs an address, AutoConnect on and a non-empty App; otherwise the else branch
            // stops a running app.
            if (Properties.DeviceUri != null && AutoConnect && AppUrl != "")
            {
                if (m_client == null)
                {
                    NewClient();
                }
                if (!m_client.Connected)
                {
                    m_client.AppUrl = AppUrl;
                    Core.Instance.LogAppendLine("Trying to connect");
                    await m_client.ConnectChromecast(Properties.DeviceUri);
                    // The handler may already have nulled m_client during the await; either way
                    // the client is dropped so the next attempt starts fresh.
                    if (m_client == null || !m_client.Connected)
                    {
                        m_client = null;
                        Core.Instance.LogAppendLine("Connection failed");
                    }
                }
                else
                {
                    Core.Instance.LogAppendLine("Already connected to Application.");
                    m_client.AppUrl = AppUrl;
                    // When already connected, the new App URL is loaded as an HTML media item
                    // instead of reconnecting.
                    await m_client.MediaChannel.LoadMedia(m_client.AppUrl, "text/html", null, "NONE", 0, null, null, null, true, 0);
                }
            }
            else
            {
                if(m_client != null && m_client.Connected && _controller != null)
                {
                    await _controller.StopApplication();
                }
            }
        }

        public void Connect()
        {
            if (m_client == null)
            {
                NewClient();
            }
            if (!m_client.Connected)
            {
                // The connect task is started but not awaited; the outcome arrives through
                // ChromeCastClient_Connected.
                Task.Run(() => { return m_client.ConnectChromecast(Properties.DeviceUri); });
            }
        }

        public void Disconnect()
        {
            if(m_client != null && m_client.Connected)
            {
                if(_controller != null)
                {
                    // Taken now: the disconnect below clears _controller before the task runs.
                    var Controller = _controller;
                    Task.Run(() => { return Controller.StopApplication(); });
                    // Only done when a controller exists, so a connected client without a launched
                    // app is left as is.
                    m_client.Connected = false;
                }
            }
        }

        /// <summary>
        /// Makes a new client with the connect handler attached.
        /// </summary>
        private void NewClient()
        {
            m_client = new ChromeCastClient();
            m_client.ConnectedChanged += ChromeCastClient_Connected;
        }

        private async void ChromeCastClient_Connected(object sender, EventArgs e)
        {
            if (((ChromeCastClient)sender).Connected)
            {
                Core.Instance.LogAppendLine("Connected to chromecast");
                // Launches the app only once per connection; Pair and disconnect clear _controller
                // to allow another launch.
                if (_controller == null)
                {
                    _controller = new BaseMediaController(m_client, "39CD2B41");
                    await _controller.LaunchApplication();
                }
            }
            else
            {
                Core.Instance.LogAppendLine("Disconnected to " + Properties.Name);
                m_client = null;
                _controller = null;
            }
        }
    }
}
