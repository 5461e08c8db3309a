/*
 * Runs the control panel page. It connects a NetCmd to the host the application came from, finds
 * out which streams the server has, and keeps one StreamObj panel per stream in a 64-slot array
 * whose indexes match the server's. After the connect callback, a timer asks for the stream count
 * and repeats the request every second until a count arrives. The count reply then starts a chain
 * in which each stream-info reply asks for the next index, and the last reply starts metering.
 * Level, start, stop, delete and status callbacks update the matching panel, a 5-second timer
 * polls status for streams still flagged, and panel buttons send commands or send the browser to
 * editor pages.
 */
using System;
using System.Windows;
using System.Windows.Browser;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using Altavio;
using System.Collections.Generic;

namespace ControlPanel
{
    public partial class Page : UserControl
    {
        /// <summary>
        /// Number of valid slots in m_as; the callbacks that take a stream index, except the level
        /// callback, ignore any index at or past this count.
        /// </summary>
        uint m_nStreamCount = 0;
        StreamObj[] m_as;
        /// <summary>
        /// Per-stream flag holding the server's latest status-pending bit from level updates;
        /// OnStatusTimer polls every stream whose flag is set.
        /// </summary>
        bool[] m_statusUpdated;
        NetCmd netCmd;
        /// <summary>
        /// 5-second poll timer for network status; it runs only while some stream is flagged.
        /// </summary>
        DispatcherTimer dtstat;
        /// <summary>
        /// Drives the first stream-count request and its retries until a count reply stops it.
        /// </summary>
        DispatcherTimer dt = new DispatcherTimer();
        bool bShowDebug = false;

        /// <summary>
        /// The three create buttons along the top canvas.
        /// </summary>
        MyImageButton m_ax;
        MyImageButton m_aac;
        MyImageButton m_mp3;

        public Page()
        {
            InitializeComponent();

            // initialize version text
            string version=Html.GetItemAttributeString("version", "value");
            versionText.Text = version+" (C) 2015 Northwind Audio Inc. All rights reserved.";

            // status updated timer
            dtstat = new DispatcherTimer();
            // Five seconds.
            dtstat.Interval = new TimeSpan(0,0,0,5,0);
            dtstat.Tick += new EventHandler(OnStatusTimer);

            // open up netcmd to server
            netCmd = new NetCmd();
            netCmd.Dispatcher = this.Dispatcher;
            netCmd.OnDbg                        = new NetCmd.OnDbgCallback(cbOnDbg);
            netCmd.OnConnect                    = new NetCmd.OnConnectCallback(cbOnConnect);
            netCmd.OnGetStreamCount             = new NetCmd.OnStreamCountCallback(cbOnStreamCount);
            netCmd.OnStreamInfo                 = new NetCmd.OnStreamInfoCallback( cbOnStreamInfo);
            netCmd.OnSrvLogErrors              = new NetCmd.OnServerLogErrorsCallback(cbOnServerError);
            netCmd.OnStreamStarted              = new NetCmd.OnStreamStartedCallback( cbOnStreamStarted );
            netCmd.OnStreamStopped              = new NetCmd.OnStreamStoppedCallback(cbOnStreamStopped);
            netCmd.OnStreamDeleted              = new NetCmd.OnStreamDeletedCallback(cbOnStreamDeleted);
            netCmd.OnLevels                     = new NetCmd.OnLevelsCallback(cbOnSetLevels);
            netCmd.OnStreamUpdated              = new NetCmd.OnStreamStatusCallback(cbOnStreamStatusCallback);
            netCmd.Connect(GetHost());

            // allocate limit of 64 stream objects
            m_as = new StreamObj[64];
            m_statusUpdated = new bool[64];
            Array.Clear(m_statusUpdated, 0, m_statusUpdated.Length);

            uint x = 24;
            uint DX=61;
            uint btnY=43;
 
            // The buttons are laid out left to right 61 units apart, at x = 24, 85 and 146, all at
            // y = 43.
            m_ax = new MyImageButton("create_ax.png", this.top_canvas, x, btnY, new MyImageButton.ImageClickedHandler(CreateAX), 0, "Create audio processor instance" );         x += DX;
            m_aac = new MyImageButton("create_aac.png", this.top_canvas, x, btnY, new MyImageButton.ImageClickedHandler(CreateAAC), 0, "Create AAC encoder instance");         x += DX;
            m_mp3 = new MyImageButton("create_mp3.png", this.top_canvas, x, btnY, new MyImageButton.ImageClickedHandler(CreateMP3), 0, "Create MP3 encoder instance");         
        }

        string GetHost()
        {
            // Uses the host the application was loaded from; an empty host falls back to
            // localhost.
            string host = App.Current.Host.Source.DnsSafeHost;
            if (host.Length == 0)
                host = "localhost";
            return host;
        }

        // ------ Debugging
        // toggle debugging
        void ToggleDebug()
        {
            // Shows or hides the grid and the list together, so they never get out of step.
            if (bShowDebug)
            {
                bShowDebug = false;
                dbgGrid.Visibility = Visibility.Collapsed;
                dbgList.Visibility = Visibility.Collapsed;
            }
            else
            {
                bShowDebug = true;
                dbgGrid.Visibility = Visibility.Visible;
                dbgList.Visibility = Visibility.Visible;
            }
        }
        void OnHideDebugPanel(object sender, RoutedEventArgs e)
        {
            ToggleDebug();
        }
        void OnToggleDebug(object sender, MouseButtonEventArgs e)
        {
            ToggleDebug();
        }
        /// <summary>
        /// Each line is stamped with local time to the millisecond; the list keeps at most 500
        /// lines and drops the oldest first.
        /// </summary>
        void cbOnDbg(String line)
        {

            // limit to last 500 lines
            if (dbgList.Items.Count >= 500)
                dbgList.Items.RemoveAt(0);
            dbgList.Items.Add(DateTime.Now.ToString("MM-dd-HH:mm:ss.fff: ") + line);
        }


        // --------------- on socket connection
        // connection has been established.  Start getting data
        void cbOnConnect()
        {
            // set timer to 500 ms
            dt.Interval = new TimeSpan(0, 0, 0, 0, 500);
            // The first count request goes out 500 ms after the connection is made.
            dt.Tick += new EventHandler(OnConnectTimer);
            dt.Start();
        }
        void OnConnectTimer(object sender, EventArgs e)
        {
            // stop the timer
            dt.Stop();

            // request instances
            netCmd.SendGetStreamCount();

            // After each request the timer restarts at one second, so the count request repeats
            // every second until cbOnStreamCount stops the timer.
            dt.Interval = new TimeSpan(0, 0, 0, 1, 0);
            dt.Start();
        }

        /// <summary>
        /// Stops the retries and starts the info chain at index 0. A count of zero sends no info
        /// request, and so metering is never started.
        /// </summary>
        void cbOnStreamCount(uint nStreams)
        {
            // stop the timer
            dt.Stop();

            // set count
            m_nStreamCount = nStreams;

            // if > 0, get info on them - first one initiates pipeline
            if (m_nStreamCount > 0)
                netCmd.SendGetStreamInfo(0);
        }
        // ------------- uis stream started / stopped commands
        void cbOnStreamStarted(uint nStreamIndex, bool bStarted)
        {
            // Indexes at or past the current count are ignored.
            if (nStreamIndex >= m_nStreamCount)
                return;

            // Clearing the flag stops the status timer from polling this stream until a later
            // level update sets it again.
            m_statusUpdated[nStreamIndex] = false;

            // On success the panel shows the stream on, with connection state changing and a count
            // of 0 until a status reply arrives.
            if (bStarted)
            {
                if (m_as[nStreamIndex] != null)
                {
                    m_as[nStreamIndex].SetActive(true);
                    m_as[nStreamIndex].SetState(StreamObj.EState.ON);
                    m_as[nStreamIndex].SetConnectionState(StreamObj.EState.CHANGING_STATE);
                    m_as[nStreamIndex].SetConnectionCount(0);
                }
            }
            else 
            {
                // A failed start puts the panel back to off with a connection count of -1 and
                // tells the user.
                if (m_as[nStreamIndex] != null)
                {
                    m_as[nStreamIndex].SetActive(false);
                    m_as[nStreamIndex].SetState(StreamObj.EState.OFF);
                    m_as[nStreamIndex].SetConnectionState(StreamObj.EState.OFF);
                    m_as[nStreamIndex].SetConnectionCount(-1);
                    MessageBox.Show("Unable to start stream " + m_as[nStreamIndex].GetStreamName() + ". Please check stream settings and try again.");
                }
            }
        }

        /// <summary>
        /// Same reset as a failed start, but the connection text reads "Offline" and no message is
        /// shown.
        /// </summary>
        void cbOnStreamStopped(uint nStreamIndex)
        {
            if (nStreamIndex >= m_nStreamCount)
                return;

            if (m_as[nStreamIndex] != null)
            {
                m_as[nStreamIndex].SetActive(false);
                m_as[nStreamIndex].SetState(StreamObj.EState.OFF);
                m_as[nStreamIndex].SetConnectionState(StreamObj.EState.OFF);
                m_as[nStreamIndex].SetConnectionCount(-1);
                m_as[nStreamIndex].SetConnectionText("Offline");
            }
        }

        /// <summary>
        /// Shifts every later entry and its status flag down one slot and renumbers it, so each
        /// StreamObj's index keeps matching the server's order. For example, with 4 streams,
        /// deleting index 1 moves slots 2 and 3 to 1 and 2, the count drops to 3, and slot 3 is
        /// cleared.
        /// </summary>
        void cbOnStreamDeleted(uint nStreamIndex)
        {
            if (nStreamIndex >= m_nStreamCount)
                return;

            // delete object at index
            if (m_as[nStreamIndex] != null)
                m_as[nStreamIndex].RemoveFromPage();

            // renumber streams
            for (uint t = nStreamIndex + 1; t < m_nStreamCount; t++)
            {
                m_as[t - 1] = m_as[t];
                m_statusUpdated[t - 1] = m_statusUpdated[t];
                // Renumbering keeps each panel's index in step, so its button callbacks name the
                // right slot after the shift.
                m_as[t - 1].SetIndex(t - 1);
            }

            // decrease count
            m_nStreamCount--;

            // delete last stream
            m_as[m_nStreamCount] = null;
            m_statusUpdated[m_nStreamCount] = false;
        }
        void cbOnServerError()
        {
            MessageBox.Show("Server errors present! Check the server log for details.");
        }

        // ------ per stream level updates from server
        void cbOnSetLevels(uint nDevIndex, byte inL, byte inR, byte outL, byte outR, bool statusUpdated)
        {
            // Level updates for a slot with no panel are dropped.
            if (m_as[nDevIndex] == null)
                return;
            m_as[nDevIndex].SetLevel(inL, inR, outL, outR);

            // network status updates are sent sporadically.  In order to assure we get updated network status, set
            // timer to global in page and check it every 5 seconds-CRITERIA is that we get the last off to on update
            if (statusUpdated)
            {
                // A status request goes out only when the flag turns from false to true. With
                // flags false, true, true over three updates, one request is sent, on the second
                // update.
                if (m_statusUpdated[nDevIndex] == false) 
                {
                    netCmd.SendGetStatusInfo(nDevIndex);  //only get status info when transitions from false to true...
                }

                // The poll timer then keeps asking for status while the flag stays set.
                dtstat.Start();
            }
            // Storing the latest flag is what lets the next false-to-true change be noticed.
            m_statusUpdated[nDevIndex] = statusUpdated;
        }

        void OnStatusTimer(object sender, EventArgs e)
        {
            // Set if any stream is still flagged; when none is, the timer stops until a level
            // update starts it again.
            bool bstillon = false;
            for (uint t = 0; t < m_nStreamCount; t++)
            {
                if(m_statusUpdated[t])
                {
                    bstillon = true;     
                    netCmd.SendGetStatusInfo(t);
                }
            }

            if(!bstillon)
            {
                dtstat.Stop();
            }
        }

        // ------ get stream startup info

 
        void cbOnStreamInfo(uint nDevIndex, StreamInfo si)
        {
            // create object. A repeated count reply restarts this chain, so the slot's old panel
            // goes first.
            if (m_as[nDevIndex] != null)
                m_as[nDevIndex].RemoveFromPage();
            // The panel gets six callbacks, each of which receives the panel's index when its
            // button is used.
            m_as[nDevIndex] = new StreamObj(this, nDevIndex, si,
                  new StreamObj.StreamEventCallback(OnUIStartStream),
                  new StreamObj.StreamEventCallback(OnUIStreamStop),
                  new StreamObj.StreamEventCallback(OnUIStreamDelete),
                  new StreamObj.StreamEventCallback(OnUIStreamListen),
                  new StreamObj.StreamEventCallback(OnUIStreamEdit),
                  new StreamObj.StreamEventCallback(OnUIPresetEdit)) ;
            // An already active stream asks for its network status at once instead of waiting for
            // a level update.
            if (si.bActive)
            {
                netCmd.SendGetStatusInfo(nDevIndex);
            }
            // get next stream
            nDevIndex++;
            // Each reply asks for the next index, so the requests go out one at a time in order
            // until the count is reached.
            if (nDevIndex < m_nStreamCount)
            {
                netCmd.SendGetStreamInfo(nDevIndex);
            }
            else // after it's done, start sending metering data - update every N ms (specified in ms) to minimize load
            {
                netCmd.StartMeterData(50,36);   //meter 
            }


        }

        /// <summary>
        /// A status reply with an index at or past the count is ignored.
        /// </summary>
        void cbOnStreamStatusCallback(uint nStreamIndex, List<Altavio.StreamUpdateInfo> lstInfo)
        {
            if (nStreamIndex < m_nStreamCount) 
            {
                // Clearing the flag stops OnStatusTimer from polling this stream.
                m_statusUpdated[nStreamIndex] = false;  // no longer waiting for updates to display as network status struct has been updated.
                m_as[nStreamIndex].SetConnectionStatus(lstInfo);
            }
        }
        // ---- Stream object event handler - do the appropriate thing when the stream object's button is clicked

        void OnUIStartStream(uint nIndex)
        {
            // Commands are refused while disconnected, and the user is told to reload.
            if (netCmd.IsConnected() == false)
            {
                MessageBox.Show("Connection to server was lost. Please refresh page to reconnect.", "Connection Lost", MessageBoxButton.OK);
                return;
            }

            netCmd.SendStartStream(nIndex);
            // The panel shows a changing state until cbOnStreamStarted reports the result.
            m_as[nIndex].SetState(StreamObj.EState.CHANGING_STATE);
        }

        void OnUIStreamStop(uint nIndex)
        {
            if (netCmd.IsConnected() == false)
            {
                MessageBox.Show("Connection to server was lost. Please refresh page to reconnect.", "Connection Lost", MessageBoxButton.OK);
                return;
            }

            netCmd.SendStopStream(nIndex);
            // The panel shows a changing state until cbOnStreamStopped reports the stop.
            m_as[nIndex].SetState(StreamObj.EState.CHANGING_STATE);
        }

        void OnUIStreamDelete(uint nIndex)
        {
            if (netCmd.IsConnected() == false)
            {
                MessageBox.Show("Connection to server was lost. Please refresh page to reconnect.", "Connection Lost", MessageBoxButton.OK);
                return;
            }

            // The delete command is sent only after the user confirms; the panel is removed later,
            // in cbOnStreamDeleted.
            if (MessageBox.Show(string.Format("Delete '{0}' instance?", m_as[nIndex].GetStreamName()), "Delete", MessageBoxButton.OKCancel) == MessageBoxResult.OK)
            {
                netCmd.SendDeleteStream(nIndex);
            }
        }
        void OnUIStreamListen(uint nIndex)
        {
            // The listen URL must be absolute, or the Uri constructor throws.
            Uri uri = new Uri(m_as[nIndex].GetListenURL(), UriKind.Absolute);
            HtmlPage.PopupWindow(uri, "_blank", null);
        }

        void OnUIStreamEdit(uint nIndex)
        {
            // The stream type picks the editor page, and the stream name goes in the query string,
            // URL-encoded.
            StreamInfo.EStreamType strtype = m_as[nIndex].GetStreamType();
            if (strtype == StreamInfo.EStreamType.STREAMTYPE_AX)
            {
                System.Windows.Browser.HtmlPage.Window.Navigate(new Uri("audioproc.htm?streamname="+System.Windows.Browser.HttpUtility.UrlEncode(m_as[nIndex].GetStreamName()), UriKind.Relative));
            }
            else if (strtype == StreamInfo.EStreamType.STREAMTYPE_AAC)
            {
                System.Windows.Browser.HtmlPage.Window.Navigate(new Uri("aacenc.htm?streamname="+System.Windows.Browser.HttpUtility.UrlEncode(m_as[nIndex].GetStreamName()), UriKind.Relative));
            }
            else if (strtype == StreamInfo.EStreamType.STREAMTYPE_MP3)
            {
                System.Windows.Browser.HtmlPage.Window.Navigate(new Uri("mp3enc.htm?streamname="+System.Windows.Browser.HttpUtility.UrlEncode(m_as[nIndex].GetStreamName()), UriKind.Relative));
            }
            else
            {
                // Any other type only shows an error, and the page stays where it is.
                MessageBox.Show(String.Format("Error: Stream type of {0} not recognized!",strtype));
            }
        }
        void OnUIPresetEdit(uint nIndex)
        {
            StreamInfo.EStreamType strtype = m_as[nIndex].GetStreamType();
            string stream_name = System.Windows.Browser.HttpUtility.UrlEncode( m_as[nIndex].GetStreamName() );
            string preset_name = System.Windows.Browser.HttpUtility.UrlEncode( m_as[nIndex].GetPresetName() );
            // Both names are URL-encoded so spaces or ampersands in them cannot break the query
            // string.
            System.Windows.Browser.HtmlPage.Window.Navigate(new Uri("presetedit.htm?streamname=" + stream_name + "&preset=" + preset_name, UriKind.Relative));
 
        }

        void CreateAX(MyImageButton btn, uint ctx)
        {
            // The create buttons open an editor page with no query string; the button and context
            // arguments are ignored.
            System.Windows.Browser.HtmlPage.Window.Navigate(new Uri("audioproc.htm", UriKind.Relative));
        }

        void CreateAAC(MyImageButton btn, uint ctx)
        {
            System.Windows.Browser.HtmlPage.Window.Navigate(new Uri("aacenc.htm", UriKind.Relative));
        }
        void CreateMP3(MyImageButton btn, uint ctx)
        {
            System.Windows.Browser.HtmlPage.Window.Navigate(new Uri("mp3enc.htm", UriKind.Relative));
        }


        void OnGetInstanceCount(object sender, RoutedEventArgs e)
        {
            // Asks for the count again by hand; the reply runs the whole stream-info chain again
            // from index 0.
            netCmd.SendGetStreamCount();
        }
    }
}
