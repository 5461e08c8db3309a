/*
 * Builds one fixed-size panel for a stream instance and inserts it into the page's stack1. The
 * panel shows the stream's name, source, preset and destination or listen URL, a type logo, four
 * level meters and a running LED; non-AX streams also get a connection LED and a connection text.
 * Button clicks do not change the panel themselves: each one calls an owner callback with the
 * current instance index. The owner then updates the display through SetState, SetConnectionStatus
 * or SetConnectionCount, and SetLevel. A 500 ms DispatcherTimer blinks whichever LED is in
 * CHANGING_STATE, and UpdateLedBlinkTimerState starts or stops it after each state change.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Altavio;

namespace ControlPanel
{
    /// <summary>
    /// One instance per stream panel; it holds the widgets it created so that later state calls can
    /// update them in place.
    /// </summary>
    public class StreamObj
    {
        // associated page
        private Page m_page = null;

        // canvas containing stream info
        private Canvas c = null;

        // stream description displayed in canvas
        private TextBlock sn = new TextBlock();

        //
        // stream properties
        //
        private StreamInfo si = null;


        //
        // Start/stop control
        //
        public enum EState  { ON = 0, OFF, CHANGING_STATE }

        /// <summary>
        /// Ticks every 500 ms (the interval is set in the constructor) and runs only while at least
        /// one LED is blinking.
        /// </summary>
        private DispatcherTimer m_dt = new DispatcherTimer();
        /// <summary>
        /// Power state of the instance; it starts as ON or OFF from si.bActive and becomes
        /// CHANGING_STATE only through SetState.
        /// </summary>
        private EState m_eState = EState.OFF;
        /// <summary>
        /// Connection state; SetConnectionState stores it only when connectedLed exists, so on AX
        /// panels it stays OFF.
        /// </summary>
        private EState m_eConnectionState = EState.OFF;
        
        private MyImageButton presetBtn = null;
        private MyImageButton editBtn = null;
        private MyImageButton editPresetBtn = null;
        private MyImageButton deleteBtn = null;
        private MyImageButton listenBtn = null;
        private TwoStateImage led = null;
        private TwoStateImage connectedLed = null;
        private MyTextBox connectedText = null;
        private ToolTip connectedTextTooltip = null;
        private ThreeStateButton powerBtn = null;

        private IoMeter meterInL = null;
        private IoMeter meterInR = null;
        private IoMeter meterOutL = null;
        private IoMeter meterOutR = null;
        
        // Instance number
        private uint m_nIndex = 0;

        //
        // Event
        //
        public delegate void StreamEventCallback(uint nIndex);

        /// <summary>
        /// Every handler below passes m_nIndex rather than the nIndex argument the button supplies,
        /// so a later SetIndex reaches all callbacks.
        /// </summary>
        private StreamEventCallback m_evOnStart = null;
        private StreamEventCallback m_evOnStop = null;
        private StreamEventCallback m_evOnDelete = null;
        private StreamEventCallback m_evOnListen = null;
        private StreamEventCallback m_evOnEdit = null;
        private StreamEventCallback m_evOnPresetEdit = null;

        public String GetListenURL() { return si.strListenUrl; }
        public StreamInfo.EStreamType GetStreamType() { return si.eStreamType; }
        public String GetStreamName() { return si.strName; }
        public String GetPresetName() { return si.strCalraraPreset; }

        /// <summary>
        /// Creates and positions all widgets on the canvas c, attaches the canvas to the page and
        /// prepares the blink timer. Any widget that exists only for non-AX streams stays null on
        /// AX panels.
        /// </summary>
        public StreamObj(Page page,
                         uint nIndex,
                         StreamInfo si,
                         StreamEventCallback evOnStart,
                         StreamEventCallback evOnStop,
                         StreamEventCallback evOnDelete,
                         StreamEventCallback evOnListen,
                         StreamEventCallback evOnEdit,
                         StreamEventCallback evOnPresetEdit)
        {
            m_page = page;
            m_nIndex = nIndex;
            this.si = si;
            this.m_evOnStart = evOnStart;
            this.m_evOnStop = evOnStop;
            this.m_evOnDelete = evOnDelete;
            this.m_evOnListen = evOnListen;
            this.m_evOnEdit = evOnEdit;
            this.m_evOnPresetEdit = evOnPresetEdit;

            sn.Text = si.strName;
            sn.FontSize = 14;
            sn.Foreground = new SolidColorBrush(System.Windows.Media.Colors.White);
            sn.SetValue(Canvas.LeftProperty, 237.0);
            sn.SetValue(Canvas.TopProperty, 23.0);
            
            String PresetName = si.strCalraraPreset;
            // AX streams show their audio destination on the third row; all other types show the
            // listen URL.
            String IoConnection = si.eStreamType == StreamInfo.EStreamType.STREAMTYPE_AX ? si.strAudioDest : si.strListenUrl;
            // A null string is shown as "<null>" instead of leaving the row empty.
            MyTextBox t1 = new MyTextBox(si.strAudioSource ?? "<null>", 263.0, 40.0);
            MyTextBox t2 = new MyTextBox(PresetName ?? "<null>", 263.0, 57.0);
            MyTextBox t3 = new MyTextBox(IoConnection ?? "<null>", 263.0, 74.0);
            
            c = new Canvas();
            c.Width = 726;
            c.Height = 144;
            
            //---------SET PANEL BACKGROUND TYPE
            c.Background = LoadImageBrush("panel_device.png");
            
            c.Children.Add(sn);
            c.Children.Add(t1);
            c.Children.Add(t2);
            c.Children.Add(t3);

            // ax/aac
            String ImageName = "";
            // Only AX, AAC and MP3 select a logo file.
            if(si.eStreamType == StreamInfo.EStreamType.STREAMTYPE_AX)
            {
                ImageName = "logo_ax.png";
            }
            else if (si.eStreamType == StreamInfo.EStreamType.STREAMTYPE_AAC)
            {
                ImageName = "logo_aac.png";
            }
            else if (si.eStreamType == StreamInfo.EStreamType.STREAMTYPE_MP3)
            {
                ImageName = "logo_mp3.png";
            }
            Image imgLogo1 = LoadImage(ImageName);
            imgLogo1.SetValue(Canvas.LeftProperty, 38.0);
            imgLogo1.SetValue(Canvas.TopProperty, 22.0);
            c.Children.Add(imgLogo1);

            AddImageToCanvas(c, "stream_panel_mic.png", 235.0, 44.0);
                        
            // The last argument is si.bActive, the same flag that sets m_eState further down.
            presetBtn = new MyImageButton("stream_panel_ax2.jpg",
                                          c, 235.0, 61.0,
                                          this.Preset_btn,
                                          m_nIndex,
                                          "Edit preset parameters",
                                          si.bActive);

            // Only non-AX streams get the connection row, its tooltip and its LED, which makes
            // connectedText, connectedTextTooltip and connectedLed non-null.
            if (si.eStreamType == StreamInfo.EStreamType.STREAMTYPE_AX)
            {
                AddImageToCanvas(c, "stream_panel_speaker2.jpg", 235.0, 78.0);
            }
            else
            {
                AddImageToCanvas(c, "stream_panel_stream2.jpg", 235.0, 78.0);
                
                // connected
                connectedText = new MyTextBox("Offline", 263.0, 91.0);
                c.Children.Add(connectedText);

                connectedTextTooltip = new ToolTip();
                connectedTextTooltip.Content = new TextBlock();
                ToolTipService.SetToolTip(connectedText, connectedTextTooltip);

                connectedLed = new TwoStateImage("stream_panel_connected.png", 
                                                 "stream_panel_disconnected.png",
                                                c, 
                                                235.0,
                                                95.0,
                                                false,
                                                "Offline");

                m_eConnectionState = EState.OFF;
                // An active stream starts at a count of 0, for example "0/3 streams online [?]"
                // when nServersCount is 3; an inactive one shows "Offline".
                SetConnectionCount(si.bActive ? 0 : -1);
            }

            editPresetBtn = new MyImageButton("edit_preset.jpg",
                                             c, 605.0, 32.0,
                                             this.Edit_Preset_btn,
                                             m_nIndex,
                                             "Edit audio processing parameters");

            editBtn = new MyImageButton("edit_btn.jpg",
                                             c, 605.0, 59.0,
                                             this.Edit_btn,
                                             m_nIndex,
                                             "Edit instance properties");

            deleteBtn = new MyImageButton("delete_btn.jpg",
                                           c, 605.0, 86.0,
                                           this.Delete_btn,
                                           m_nIndex,
                                           "Delete instance");

            // Only streams that have a listen URL get the listen button, so listenBtn stays null
            // for AX.
            if (si.eStreamType != StreamInfo.EStreamType.STREAMTYPE_AX)
            {
                listenBtn = new MyImageButton("listen_btn.jpg",
                                              c, 605.0, 113.0,
                                              this.Listen_btn,
                                              m_nIndex,
                                              "Listen to stream");
            }

            led = new TwoStateImage("led_on.jpg",
                                     "led_off.jpg",
                                     c,
                                     652.0,
                                     20.0,
                                     si.bActive,
                                     null);

            m_eState = si.bActive ? EState.ON : EState.OFF;


            // The meters are 8 px wide and sit at x = 163, 173, 188 and 198. There is a 2 px gap
            // inside the input pair and inside the output pair, and a 7 px gap between the two
            // pairs.
            uint nMeterX = 163;
            uint nMeterY = 38;
            meterInL = new IoMeter() { MeterX = nMeterX, MeterY = nMeterY, MeterWidth = 8, MeterHeight = 49 };
            nMeterX += 8 + 2;
            meterInR = new IoMeter() { MeterX = nMeterX, MeterY = nMeterY, MeterWidth = 8, MeterHeight = 49 };
            nMeterX += 8 + 7;
            meterOutL = new IoMeter() { MeterX = nMeterX, MeterY = nMeterY, MeterWidth = 8, MeterHeight = 49 };
            nMeterX += 8 + 2;
            meterOutR = new IoMeter() { MeterX = nMeterX, MeterY = nMeterY, MeterWidth = 8, MeterHeight = 49 };

            meterInL.Init();
            c.Children.Add(meterInL);
            meterInR.Init();
            c.Children.Add(meterInR);
            meterOutL.Init();
            c.Children.Add(meterOutL);
            meterOutR.Init();
            c.Children.Add(meterOutR);
            
            powerBtn = new ThreeStateButton("power_btn_gray.png",
                                             "power_btn_focus.png",
                                             "power_btn_down.png",
                                             c,
                                             645.0, 72.0,
                                             this.Power_btn, nIndex,
                                             "Toggle instance ON/OFF");
            

            // Inserts the panel before the last child of stack1, so stack1 must already hold at
            // least one child; that child stays at the end.
            m_page.stack1.Children.Insert(m_page.stack1.Children.Count - 1, c);
            
            m_dt.Interval = new TimeSpan(0, 0, 0, 0, 500);
            m_dt.Tick += new EventHandler(OnTimerEvent);

            // Both states are ON or OFF at this point, so the timer stays stopped until a later
            // state call sets CHANGING_STATE.
            UpdateLedBlinkTimerState();
        }

        /// <summary>
        /// Each tick flips the image of every LED whose state is CHANGING_STATE. With the 500 ms
        /// interval, each LED spends half a second in each image.
        /// </summary>
        void OnTimerEvent(object sender, EventArgs e)
        {
            if(m_eState == EState.CHANGING_STATE)
            {
                led.SetState(!led.GetState());
            }

            if (connectedLed != null && m_eConnectionState == EState.CHANGING_STATE)
            {
                connectedLed.SetState(!connectedLed.GetState());
            }
        }

        /// <summary>
        /// Stops the timer before detaching the canvas so that the removed panel's LEDs no longer
        /// toggle.
        /// </summary>
        public void RemoveFromPage()
        {
            m_dt.Stop();
            m_page.stack1.Children.Remove(this.c);
        }

        /// <summary>
        /// Changes the index sent to every callback from now on; the buttons keep the index they
        /// were built with, but the handlers ignore it.
        /// </summary>
        public void SetIndex(uint nIndex)
        {
            m_nIndex = nIndex;
        }

        /// <summary>
        /// Adds a black rectangle of w by h at (x, y) to the given canvas and returns it so the
        /// caller can change it later.
        /// </summary>
        private Rectangle NewRectangle(Canvas c, double x, double y, int w, int h)
        {
            Rectangle r = new Rectangle()
            {
                Width = w,
                Height = h
            };

            r.Fill = new SolidColorBrush(System.Windows.Media.Colors.Black);
            r.SetValue(Canvas.LeftProperty, x);
            r.SetValue(Canvas.TopProperty, y);
            c.Children.Add(r);

            return r;
        }

        /// <summary>
        /// The check reads the LED image, not m_eState. While the state is CHANGING_STATE, the
        /// result depends on the current blink phase.
        /// </summary>
        private void Edit_Preset_btn(MyImageButton sender, uint nIndex)
        {
            if (led.GetState() == true)
            {
                m_evOnPresetEdit(m_nIndex);
            }
            else
            {
                MessageBox.Show("Please start the stream before editing processing parameters.");
            }
        }

        private void Edit_btn(MyImageButton sender, uint nIndex)
        {
            m_evOnEdit(m_nIndex);
        }

        private void Preset_btn(MyImageButton sender, uint nIndex)
        {
            m_evOnPresetEdit(m_nIndex);
        }
        
        /// <summary>
        /// The delete callback is queued on the page's dispatcher, so it runs after this click
        /// handler has returned rather than inside it.
        /// </summary>
        private void Delete_btn(MyImageButton sender, uint nIndex)
        {
            m_page.Dispatcher.BeginInvoke(m_evOnDelete, new object[] { m_nIndex });
        }
            
        private void Listen_btn(MyImageButton sender, uint nIndex)
        {
            m_evOnListen(m_nIndex);
        }

        /// <summary>
        /// In CHANGING_STATE neither branch matches, so the click does nothing; SetState also
        /// disables the power button in that state.
        /// </summary>
        private void Power_btn(ThreeStateButton btn, uint nIndex)
        {
            if (m_eState == EState.OFF)
            {
                m_evOnStart(m_nIndex);
            }
            else if (m_eState == EState.ON)
            {
                m_evOnStop(m_nIndex);
            }
        }
        
        /// <summary>
        /// Each level is a byte (0–255) passed unchanged to its meter, in the order input left,
        /// input right, output left, output right.
        /// </summary>
        public void SetLevel(byte inL, byte inR, byte outL, byte outR)
        {
            meterInL.SetLevel(inL);
            meterInR.SetLevel(inR);
            meterOutL.SetLevel(outL);
            meterOutR.SetLevel(outR);
        }

        /// <summary>
        /// Does nothing on AX panels. A negative count shows "Offline" in both the text and the
        /// tooltip. A count equal to nServersCount shows "All streams online [?]". Any other count
        /// shows a fraction: for example, 2 of 3 gives "2/3 streams online [?]", and 5 of 21 gives
        /// "5/21 stream online [?]", because 21 ends in 1 but not in 11.
        /// </summary>
        public void SetConnectionCount(int nCount)
        {
            if (connectedText != null)
            {
                if (nCount >= 0)
                {
                    connectedText.Text = string.Format("{0} online [?]",
                                                        nCount == si.nServersCount ?
                                                        "All streams" :
                                                        string.Format("{0}/{1} stream{2}", nCount, si.nServersCount,
                                                                      si.nServersCount % 10 == 1 && si.nServersCount % 100 != 11 ? "" : "s")
                                                      );
                }
                else
                {
                    connectedText.Text = "Offline";
                    SetConnectionText("Offline");
                }
            }
        }

        /// <summary>
        /// Builds one tooltip line per entry in the form "type stream 'name': status". A failed
        /// entry adds " (error message)". Lines are separated by newlines, with none after the last
        /// line. An active stream counts the successful entries; if the count reaches nServersCount
        /// the LED turns ON, otherwise it blinks. For example, 2 successes out of 3 servers show
        /// "2/3 streams online" and a blinking LED. An inactive stream shows "Offline" and turns
        /// the LED OFF whatever the list contains.
        /// </summary>
        public void SetConnectionStatus(List<StreamUpdateInfo> lstStatus)
        {
            StringBuilder strText = new StringBuilder();
            int nConnectedCount = 0;
            for (int i = 0; i < lstStatus.Count; ++i)
            {
                if (lstStatus[i].bSuccess)
                    ++nConnectedCount;
                
                strText.AppendFormat("{0} stream '{1}': {2}{3}", lstStatus[i].strType, lstStatus[i].strName, lstStatus[i].strStatus,
                                                                    lstStatus[i].bSuccess ? "" : string.Format(" ({0})", lstStatus[i].strErrorMessage));
                if (i + 1 < lstStatus.Count)
                    strText.Append("\n");
            }

            SetConnectionText(si.bActive ? strText.ToString() : "Offline");
            SetConnectionCount(si.bActive ? nConnectedCount : -1);
            SetConnectionState(si.bActive ? (nConnectedCount >= si.nServersCount) ? EState.ON : EState.CHANGING_STATE : EState.OFF);          
        }

        /// <summary>
        /// AX panels have no connectedLed or connectedTextTooltip, so the call does nothing there.
        /// </summary>
        public void SetConnectionText(string Text)
        {                       
            if (connectedLed == null)
                return;

            // tooltip
            connectedLed.SetTooltip(Text);

            // popup
            (connectedTextTooltip.Content as TextBlock).Text = Text;
        }

        /// <summary>
        /// Only updates si.bActive and changes nothing on screen. The next SetConnectionStatus
        /// reads the flag to decide between showing the list and showing "Offline".
        /// </summary>
        public void SetActive(bool bActive)
        {
            si.bActive = bActive;
        }

        /// <summary>
        /// The timer runs while the power LED is blinking, or while the connection LED is blinking
        /// on a panel that has one; otherwise it is stopped.
        /// </summary>
        private void UpdateLedBlinkTimerState()
        {
            if (m_eState == EState.CHANGING_STATE ||
                (connectedLed != null && m_eConnectionState == EState.CHANGING_STATE))
                m_dt.Start();
            else
                m_dt.Stop();
        }

        /// <summary>
        /// On AX panels the call is ignored entirely. CHANGING_STATE flips the LED at once, so the
        /// blink starts without waiting for the first tick.
        /// </summary>
        public void SetConnectionState(EState eConnectionState)
        {
            if (connectedLed != null)
            {
                m_eConnectionState = eConnectionState;
                switch (eConnectionState)
                {
                    case EState.ON:
                        connectedLed.SetState(true);
                        break;

                    case EState.OFF:
                        connectedLed.SetState(false);
                        break;

                    case EState.CHANGING_STATE:
                        connectedLed.SetState(!connectedLed.GetState());
                        break;
                }

                UpdateLedBlinkTimerState();
            }
        }

        /// <summary>
        /// The power button is disabled only while the state is CHANGING_STATE, which keeps a
        /// second start or stop from being requested before the owner reports ON or OFF.
        /// </summary>
        public void SetState(EState eState)
        {
            m_eState = eState;
            switch (eState)
            {
                case EState.ON:
                    led.SetState(true);
                    // Only the ON state enables presetBtn, so Preset_btn can skip the running
                    // check that Edit_Preset_btn makes.
                    powerBtn.Enable(true);
                    if (presetBtn != null)
                        presetBtn.Enable(true);
                    break;

                case EState.OFF:
                    led.SetState(false);
                    powerBtn.Enable(true);
                    if (presetBtn != null)
                        presetBtn.Enable(false);
                    break;

                case EState.CHANGING_STATE:
                    led.SetState(!led.GetState());
                    powerBtn.Enable(false);
                    if (presetBtn != null)
                        presetBtn.Enable(false);
                    break;
            }

            UpdateLedBlinkTimerState();
        }
        
        /// <summary>
        /// Loads the image named imgname and places it at (x, y) on the given canvas.
        /// </summary>
        public void AddImageToCanvas(Canvas c, string imgname, double x, double y)
        {
            Image img = LoadImage(imgname);
            img.SetValue(Canvas.LeftProperty, x);
            img.SetValue(Canvas.TopProperty, y);
            c.Children.Add(img);
        }

        /// <summary>
        /// Wraps the resource name in a relative Uri and loads it through BitmapImage. The name is
        /// not checked before loading.
        /// </summary>
        public Image LoadImage(String resource)
        {
            Image img = new Image();

            Uri u = new Uri(resource, UriKind.Relative);
            ImageSource imgSource = new BitmapImage(u);

            img.SetValue(Image.SourceProperty, imgSource);

            return img;
        }
        
        /// <summary>
        /// Loads the image the same way as LoadImage but returns it as a brush; the constructor
        /// uses it to paint the panel background.
        /// </summary>
        public ImageBrush LoadImageBrush(String resource)
        {
            Uri u = new Uri(resource, UriKind.Relative);
            BitmapImage bitmapImage = new BitmapImage(u);
            return new ImageBrush { ImageSource = bitmapImage };
        }
    }
}
