/*
 * Drives a form for editing one encoder instance. The constructor reads setup values from the
 * hosting HTML page, fills the combo boxes and rebuilds the instance's output streams. The user
 * then adds, edits or removes streams through one dialog panel per stream type. Each stream is
 * held twice: as a StreamInfo in dict, keyed by its lowercased name, and as a line in list whose
 * text up to the first comma is that name; the Set* methods keep the two in step, using bIsEditing
 * and editingStreamName to replace an entry rather than append one. OnSaveAllChanges validates the
 * form and copies it into fields, ReqSendRequest serializes those fields and dict as a form body,
 * and ReqGetResponse either navigates away on "OK" or shows the server's reply.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Browser;
using System.Text;
using System.IO;
using System.Text.RegularExpressions;

namespace MP3Encoder
{
    public partial class Page : UserControl
    {
        /// <summary>
        /// Streams being edited, keyed by lowercased stream name, so names are unique regardless of
        /// case. ReqSendRequest numbers the streams in the order this dictionary enumerates its
        /// values.
        /// </summary>
        private Dictionary<string, StreamInfo> dict = new Dictionary<string,StreamInfo>();
        /// <summary>
        /// Names of the other encoder instances listed on the page. It is used only as a set (every
        /// value is true) to reject a duplicate encoder name on save. The instance being edited
        /// takes its own name out of it in the constructor.
        /// </summary>
        private Dictionary<string, bool> dictEncName = new Dictionary<string, bool>();
        private string streamServerAddress;
        private string streamServerPort;
        /// <summary>
        /// Host name only, with no scheme or port, used to build the host:port text shown for wowza
        /// and WM local ports.
        /// </summary>
        private string wowzaRootUrl;
        /// <summary>
        /// True while the wowza port box shows the yellow error background, so OnWowzaPortChange
        /// swaps brushes only when the state actually changes.
        /// </summary>
        private bool wowzaPortError;
        /// <summary>
        /// True from OnEditStream until the next OnAddStream. It makes the Set* methods drop
        /// editingStreamName's key and overwrite the selected list line instead of appending, and
        /// it relaxes the duplicate check in ValidateStreamName.
        /// </summary>
        private bool bIsEditing;
        /// <summary>
        /// Name of the stream opened by OnEditStream, as it appears in its list line; its
        /// lowercased form is the dict key removed when the edit is saved.
        /// </summary>
        private string editingStreamName;
        /// <summary>
        /// OnSaveAllChanges overwrites this field and the ones below it with the form's values just
        /// before posting. ReqSendRequest builds the body from these fields, not from the controls.
        /// </summary>
        private string strEncoderName;
        private string strAudioSource;
        private string strPreset;
        private string strMp3Format;
        private string strAacFormat;
        private uint nAacBitrate;
        private uint nAacChannels;
        /// <summary>
        /// Tag value of the selected AAC format, or 9999 when none is selected; OnSaveAllChanges
        /// rejects 9999 in AAC mode.
        /// </summary>
        private uint nAacFormatIndex;
        /// <summary>
        /// Position of the selected transport entry, posted as a plain number, or -1 when nothing
        /// is selected.
        /// </summary>
        private int transportformat;
        /// <summary>
        /// Allowed kbps range for the current AAC format and channel count. It starts at 0–0 until
        /// SetByIndex runs, is recomputed by the format and channel handlers, and is checked on
        /// save.
        /// </summary>
        BitrateRange        aacBitrate = new BitrateRange();
        /// <summary>
        /// Builds the whole form from page values before the user interacts with it. Steps run in a
        /// fixed order: mode and stream-type items, instance names, audio sources, presets, then
        /// existing streams, formats and metadata sources.
        /// </summary>
        public Page()
        {
            // The HttpPost receives the method that writes the request body and the method that
            // handles the reply; OnSaveAllChanges later starts it with PostRequest.
            InitializeComponent();
            post = new Altavio.HttpPost(this.ReqSendRequest, this.ReqGetResponse);

            // Get the page setup data
            streamServerPort = GetItemAttributeString("streamserverport", "value");
            if (0 == Application.Current.Host.Source.Host.Length)
            {
                wowzaRootUrl = "localhost";
                streamServerAddress = String.Format( "http://localhost:{0}/", streamServerPort );
            }
            else
            {
                wowzaRootUrl = Application.Current.Host.Source.Host;
                streamServerAddress = String.Format( "http://{0}:{1}/", Application.Current.Host.Source.Host, streamServerPort );
            }
            string strEditMode = GetItemAttributeString("editmode", "value");
            // The comparison ignores case. Any other value, including the "" a failed lookup
            // yields, selects AAC mode.
            if (strEditMode.ToLower() == "mp3")
            {
                eEditMode = EAppletMode.EDIT_MP3;
                appletTitle.Text = "MP3 Encoder";
                panelAacFormat.Visibility = Visibility.Collapsed;
				panelMp3Format.Visibility = Visibility.Visible;
                string strHavewm = GetItemAttributeString("havewm", "value");
                if ( strHavewm != "true" )
                {
                    // suppress wm option, if not enabled by license key
                    cmbStreamType.Items.RemoveAt(5);
                }
                // Item 4 is dropped whenever MP3 mode is active. When item 5 was removed just
                // above, removing the higher index first keeps index 4 naming the original item;
                // when item 5 was kept, it moves down to index 4.
                cmbStreamType.Items.RemoveAt(4);
                help_link.NavigateUri = new Uri("/encoder_mp3.pdf",UriKind.Relative);
            }
            else
            {
                eEditMode = EAppletMode.EDIT_AAC;
                appletTitle.Text = "AAC Encoder";
                panelMp3Format.Visibility = Visibility.Collapsed;
				panelAacFormat.Visibility = Visibility.Visible;
                // AAC mode drops only item 5, the item MP3 mode keeps when havewm is "true".
                cmbStreamType.Items.RemoveAt(5);
                help_link.NavigateUri = new Uri("/encoder_aac.pdf",UriKind.Relative);
            }

            // Existing instance names come from instance1 through instanceN. Dictionary.Add throws
            // ArgumentException on a repeated key, and each failed lookup yields "", so these
            // names have to be distinct.
            uint nInstanceCount = GetItemAttributeUint("instancecount", "value");
            for (uint x = 1; x <= nInstanceCount; x++)
            {
                string strExistingEncName = GetItemAttributeString(String.Format("instance{0}", x), "value");
                dictEncName.Add(strExistingEncName, true);
            }
            uint nAudioSrcCount = GetItemAttributeUint("audiosourcecount", "value");
            // With no audio sources, the user is offered a jump to the audio source page. On
            // Cancel, the form still builds, with an empty source combo.
            if (0 == nAudioSrcCount)
            {
                MessageBoxResult result = MessageBox.Show("No audio sources have been defined. Click OK to go to the audio sources page now.", "Note", MessageBoxButton.OKCancel);
                if (result == MessageBoxResult.OK)
                    HtmlPage.Window.Navigate(new Uri("audiosrc.htm", UriKind.Relative));
            }
            // 9999 marks "no match". A value that is not below the item count makes the code fall
            // back to the first entry.
            int nCurSel = 9999;
            strAudioSource = GetItemAttributeString("audiosource", "value");
            // Page item x maps to combo index x-1. Example: saved audiosource "Line" with sources
            // "Mic" and "Line" gives nCurSel 1.
            for (uint x = 1; x <= nAudioSrcCount; x++)
            {
                string strSrc = GetItemAttributeString(String.Format("audiosource{0}", x), "value");
                if (strAudioSource == strSrc)
                    nCurSel = (int)x - 1;
                this.cmbAudioSource.Items.Add(strSrc);
            }
            // The selection is set only when at least one source exists. Otherwise the combo has
            // no selection and OnSaveAllChanges posts an empty audio source.
            if (this.cmbAudioSource.Items.Count > 0)
            {
                if (nCurSel < this.cmbAudioSource.Items.Count)
                    this.cmbAudioSource.SelectedIndex = nCurSel;
                else
                    this.cmbAudioSource.SelectedIndex = 0;
            }
            nCurSel = 9999;
            strPreset = GetItemAttributeString("preset", "value");
            uint nPresetCount = GetItemAttributeUint("presetcount", "value");
            this.cmbPreset.Items.Add("<none>");
            if (strPreset == "<none>")
                nCurSel = 0;
            for (uint x = 1; x <= nPresetCount; x++)
            {
                // This local shadows the strPreset field; the comparison on the next line reaches
                // the field through this.
                string strPreset = GetItemAttributeString(String.Format("preset{0}", x), "value");
                if (strPreset == this.strPreset)
                    nCurSel = (int)x;
                this.cmbPreset.Items.Add(strPreset);
            }
            if (this.cmbPreset.Items.Count > 1)
            {
                if (nCurSel < this.cmbPreset.Items.Count)
                    this.cmbPreset.SelectedIndex = nCurSel;
                else
                    this.cmbPreset.SelectedIndex = 1;
            }
            strEncoderName = GetItemAttributeString("encodername", "value");
            string strMp3FormatSelected = "";
            // A non-empty encodername means an existing instance is being edited. Its name leaves
            // dictEncName so that saving under the same name is not reported as a clash, and its
            // streams are rebuilt below.
            if ( strEncoderName.Length > 0 )
            {
                encoderName.Text = strEncoderName;
                dictEncName.Remove(strEncoderName);
                strMp3FormatSelected = GetItemAttributeString("encodeformat", "value");
                uint nStreamCount = GetItemAttributeUint("streamcount", "value");
                // Each stream i is read from attributes suffixed with i. bIsEditing is still false
                // here, so each Set* call appends a new dict entry and list line. A stream type
                // not matched by any case is skipped.
                for (uint i = 1; i <= nStreamCount; i++)
                {
                    string streamType = GetItemAttributeString(String.Format("streamtype{0}", i), "value");
                    string streamName = GetItemAttributeString(String.Format("streamname{0}", i), "value");
                    switch (streamType)
                    {
                        case "http":
                            {
                                string address = GetItemAttributeString(String.Format("address{0}", i), "value");
                                SetHttpStream(streamName, address);
                            }
                            break;
                        case "rtmp":
                            {
                                string rtmpServer = GetItemAttributeString(String.Format("rtmpserver{0}", i), "value");
                                uint nPort = GetItemAttributeUint(String.Format("rtmpport{0}", i), "value");
                                string rtmpPath = GetItemAttributeString(String.Format("rtmppath{0}", i), "value");
                                string rtmpStream = GetItemAttributeString(String.Format("rtmpstream{0}", i), "value");
                                string metadata = GetItemAttributeString(String.Format("metadata{0}", i), "value");
                                // Flags arrive as numbers, and any non-zero value counts as true;
                                // a failed lookup reads as 0, so false.
                                bool useAuthentication = (0 != GetItemAttributeUint(String.Format("rtmpuseauth{0}", i), "value"));
                                string username = GetItemAttributeString(String.Format("rtmpusername{0}", i), "value");
                                string password = GetItemAttributeString(String.Format("rtmppassword{0}", i), "value");
                                SetRTMP(streamName, rtmpServer, nPort, rtmpPath, rtmpStream, metadata, useAuthentication, username, password);
                            }
                            break;
                        case "shoutcast":
                            {
                                string address = GetItemAttributeString(String.Format("address{0}", i), "value");
                                string pwd = GetItemAttributeString(String.Format("shoutcastpwd{0}", i), "value");
                                string shName = GetItemAttributeString(String.Format("shoutcastname{0}", i), "value");
                                string genre = GetItemAttributeString(String.Format("shoutcastgenre{0}", i), "value");
                                string url = GetItemAttributeString(String.Format("shoutcasturl{0}", i), "value");
                                uint version = GetItemAttributeUint(String.Format("shoutcastversion{0}", i), "value");
                                uint streamId = GetItemAttributeUint(String.Format("shoutcaststreamid{0}", i), "value");
                                string metadata = GetItemAttributeString(String.Format("metadata{0}", i), "value");
                                bool isPublic = (0 != GetItemAttributeUint(String.Format("shoutcastpub{0}", i), "value"));
                                SetShoutcast(version, streamName, address, streamId, pwd, shName, genre, metadata, isPublic, url);
                            }
                            break;
                        case "icecast":
                            {
                                string fullAddress = GetItemAttributeString(String.Format("address{0}", i), "value");
                                // The first group is greedy, so the split falls at the last slash.
                                // Example: "srv:8000/live/main" gives address "srv:8000/live" and
                                // mountpoint "main"; with no slash, the whole text is the address
                                // and the mountpoint is empty.
                                Regex rxLastSlash = new Regex("^(.*)/(.*)$", RegexOptions.Singleline);
                                Match match = rxLastSlash.Match(fullAddress);
                                string address, mountpoint;
                                if (match.Success)
                                {
                                    address = match.Groups[1].Value;
                                    mountpoint = match.Groups[2].Value;
                                }
                                else
                                {
                                    address = fullAddress;
                                    mountpoint = "";
                                }
                                string sourceuser = GetItemAttributeString(String.Format("sourceuser{0}", i), "value");
                                string pwd = GetItemAttributeString(String.Format("shoutcastpwd{0}", i), "value");
                                string shName = GetItemAttributeString(String.Format("shoutcastname{0}", i), "value");
                                string genre = GetItemAttributeString(String.Format("shoutcastgenre{0}", i), "value");
                                string url = GetItemAttributeString(String.Format("shoutcasturl{0}", i), "value");
                                string metadata = GetItemAttributeString(String.Format("metadata{0}", i), "value");
                                string adminuser = GetItemAttributeString(String.Format("adminuser{0}", i), "value");
                                string adminpass = GetItemAttributeString(String.Format("adminpass{0}", i), "value");
                                bool isPublic = (0 != GetItemAttributeUint(String.Format("shoutcastpub{0}", i), "value"));
                                SetIcecast(streamName, address, mountpoint, sourceuser, pwd, shName, genre, metadata, adminuser, adminpass, isPublic, url);
                            }
                            break;
                        case "wowza":
                            {
                                // This type keeps its port number under the address attribute, the
                                // same key ReqSendRequest writes it to.
                                uint nPort = GetItemAttributeUint(String.Format("address{0}", i), "value");
                                string metadata = GetItemAttributeString(String.Format("metadata{0}", i), "value");
                                SetWowza(streamName, nPort, metadata);
                            }
                            break;
                        case "wm":
                            {
                                // Port and max clients are read only when the local-port flag is
                                // set, and the server address only when its flag is set. Otherwise
                                // they stay 0 and "", so SetWM stores a consistent record.
                                bool bUseLocalPort = (0 != GetItemAttributeUint(String.Format("usewmport{0}", i), "value"));
                                bool bUseServerAddress = (0 != GetItemAttributeUint(String.Format("usewmaddress{0}", i), "value"));
                                uint nPort;
                                uint nMaxClients;
                                if (bUseLocalPort)
                                {
                                    nPort = GetItemAttributeUint(String.Format("wmport{0}", i), "value");
                                    nMaxClients = GetItemAttributeUint(String.Format("wmmaxclients{0}", i), "value");
                                }
                                else
                                {
                                    nPort = 0;
                                    nMaxClients = 0;
                                }
                                string serverAddress;
                                if (bUseServerAddress)
                                    serverAddress = GetItemAttributeString(String.Format("address{0}", i), "value");
                                else
                                    serverAddress = "";
                                bool bUseAuthentication = (0 != GetItemAttributeUint(String.Format("wmuseauth{0}", i), "value"));
                                string username = GetItemAttributeString(String.Format("wmusername{0}", i), "value");
                                string password = GetItemAttributeString(String.Format("wmpassword{0}", i), "value");
                                SetWM(streamName, bUseLocalPort, nPort, nMaxClients, bUseServerAddress, serverAddress, bUseAuthentication, username, password);
                            }
                            break;
                    }
                }
            }
            // MP3 formats are plain strings, matched by text against the saved encodeformat value,
            // which is empty for a new instance.
            if ( EAppletMode.EDIT_MP3 == eEditMode )
            {
                uint nMp3FormatCount = GetItemAttributeUint("mp3formatcount", "value");
                nCurSel = 9999;
                for (uint x = 1; x <= nMp3FormatCount; x++)
                {
                    string strMp3Format = GetItemAttributeString(String.Format("mp3format{0}", x), "value");
                    if (strMp3FormatSelected == strMp3Format)
                    {
                        nCurSel = (int)x - 1;
                    }
                    this.cmbMpeg.Items.Add(strMp3Format);
                }
                // Without a match, the default is the item at Count/4*3, using integer division.
                // Example: 8 formats give 8/4*3 = 6, 5 formats give 3, and 1 format gives 0.
                if (this.cmbMpeg.Items.Count > 0)
                {
                    if (nCurSel < this.cmbMpeg.Items.Count)
                        this.cmbMpeg.SelectedIndex = nCurSel;
                    else
                        this.cmbMpeg.SelectedIndex = this.cmbMpeg.Items.Count / 4 * 3;
                }
            }
            else
            {
                // A non-empty encodeformatindex means an existing AAC instance, whose format,
                // transport, bitrate and channels are restored. Otherwise fixed defaults are set.
                string strEncodeFmtIndex = GetItemAttributeString("encodeformatindex", "value");
                if (strEncodeFmtIndex.Length > 0)
                {
                    // we are editing an existing encoder instance
                    int nAacFmtIndex = 0;
                    // An index that fails to parse becomes -9999, which matches no Tag, so the
                    // loop below leaves the first format selected.
                    try
                    {
                        nAacFmtIndex = int.Parse(strEncodeFmtIndex);
                    }
                    catch (Exception)
                    {
                        nAacFmtIndex = -9999;
                    }
                    // The saved transport value is applied directly as a combo position, the same
                    // position OnSaveAllChanges reads back and posts.
                    int nAacTransportIndex = (int)GetItemAttributeUint("transportformat", "value");
                    cmbAACTransport.SelectedIndex = nAacTransportIndex;
                    int nCmbMpegIndex = 0;
                    // AAC formats are matched by item Tag, a numeric string, not by position, so
                    // the combo's order may differ from the format numbering. A Tag that fails to
                    // parse becomes -1 and never matches.
                    for (int i = 0; i < this.cmbMpegAAC.Items.Count; i++)
                    {
                        int tagint;
                        try
                        {
                            string strTag = (string)((ComboBoxItem)this.cmbMpegAAC.Items[i]).Tag;
                            tagint = int.Parse(strTag);
                        }
                        catch (Exception)
                        {
                            tagint = -1;
                        }
                        if (tagint == nAacFmtIndex)
                        {
                            nCmbMpegIndex = i;
                            break;
                        }
                    }
                    this.cmbMpegAAC.SelectedIndex = nCmbMpegIndex;
                    // The saved bitrate is shown as it is and is not checked against aacBitrate
                    // here; OnSaveAllChanges checks it on save.
                    nAacBitrate = GetItemAttributeUint("encodebitrate", "value");
                    tbBitrate.Text = String.Format("{0}", nAacBitrate);
                    nAacChannels = GetItemAttributeUint("encodechannels", "value");
                    // Channel counts other than 1 or 2 leave cmbChan's selection as it was.
                    if (1 == nAacChannels)
                        cmbChan.SelectedIndex = 0;
                    else if (2 == nAacChannels)
                        cmbChan.SelectedIndex = 1;
                    if (nCmbMpegIndex == 5)
                    {
                        cmbChan.SelectedIndex = 1; // index 5 means PS, must be stereo
                        cmbChan.IsEnabled = false;
                    }
                    else
                    {
                        cmbChan.IsEnabled = true;
                    }
                }
                else
                {
                    // New AAC instance: first format, first channel entry and transport position
                    // 2.
                    cmbMpegAAC.SelectedIndex = 0;
                    cmbChan.SelectedIndex = 0;
                    cmbAACTransport.SelectedIndex = 2; // set to RTP
                }
            }

            // retrieve metadata sources
            cmbMetadataRTMP.Items.Add("<none>");
            cmbMetadataShoutcast.Items.Add("<none>");
            cmbMetadataIcecast.Items.Add("<none>");
            cmbMetadataWowza.Items.Add("<none>");
            uint nMetadataSrcCount = GetItemAttributeUint("metadatasrccount", "value");
            for (uint x = 1; x <= nMetadataSrcCount; x++)
            {
                string strMetadataSrc = GetItemAttributeString(String.Format("metadatasrc{0}", x), "value");
                // The wrapper returns "" rather than null when the lookup throws, so this only
                // skips a null returned by the lookup itself; an empty name is still added.
                if (strMetadataSrc != null)
                {
                    cmbMetadataRTMP.Items.Add(strMetadataSrc);
                    cmbMetadataShoutcast.Items.Add(strMetadataSrc);
                    cmbMetadataIcecast.Items.Add(strMetadataSrc);
                    cmbMetadataWowza.Items.Add(strMetadataSrc);
                }
            }
        }
        /// <summary>
        /// Wraps the page lookup so that a failure shows a message naming the item and attribute
        /// and yields "" instead of propagating. Callers treat "" as an absent value.
        /// </summary>
        private string GetItemAttributeString(string item, string attrib)
        {
            try
            {
                return Altavio.Html.GetItemAttributeString(item, attrib);
            }
            catch (Exception)
            {
                MessageBox.Show(String.Format("String <item {0}, attribute {1}> generated an exception!", item, attrib));
                return "";
            }
        }
        /// <summary>
        /// Same pattern as the string wrapper, yielding 0 when the lookup throws.
        /// </summary>
        private int GetItemAttributeInt(string item, string attrib)
        {
            try
            {
                return Altavio.Html.GetItemAttributeInt(item, attrib);
            }
            catch (Exception)
            {
                MessageBox.Show(String.Format("Int <item {0}, attribute {1}> generated an exception!", item, attrib));
                return 0;
            }
        }
        /// <summary>
        /// Yields 0 on failure, so a missing count runs its loop zero times and a missing flag
        /// reads as false.
        /// </summary>
        private uint GetItemAttributeUint(string item, string attrib)
        {
            try
            {
                return Altavio.Html.GetItemAttributeUint(item, attrib);
            }
            catch (Exception)
            {
                MessageBox.Show(String.Format("Int <item {0}, attribute {1}> generated an exception!", item, attrib));
                return 0;
            }
        }
        /// <summary>
        /// Remove and Edit both read list.SelectedItem, so they are enabled only while a line is
        /// selected; SelectedIndex is -1 otherwise.
        /// </summary>
        private void OnStreamSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            bool bEnable = (list.SelectedIndex >= 0);
            btn_remove.IsEnabled = bEnable;
            btn_edit.IsEnabled = bEnable;
        }
        /// <summary>
        /// Runs when the stream-type combo's selection changes and opens the dialog for a new
        /// stream of that type. It disables the list so the selection cannot move while a dialog is
        /// open.
        /// </summary>
        private void OnAddStream(object sender, SelectionChangedEventArgs e)
        {
            // Clearing the flag makes the next Set* call append instead of overwriting the line
            // that OnEditStream left selected.
            bIsEditing = false;
            // An item whose Tag matches no case opens nothing, and any exception from the casts is
            // swallowed, leaving the main view as it was.
            try
            {
                if (cmbStreamType.SelectedIndex >= 0)
                {
                    ComboBoxItem selItem = (ComboBoxItem)cmbStreamType.SelectedItem;
                    string strAttrib = (string)selItem.Tag;
                    switch (strAttrib)
                    {
                        case "http":
                            this.list.IsEnabled = false;
                            this.buttons.Visibility = Visibility.Collapsed;
                            this.add_http.Visibility = Visibility.Visible;
                            break;
                        case "rtmp":
                            this.list.IsEnabled = false;
                            this.buttons.Visibility = Visibility.Collapsed;
                            this.add_rtmp.Visibility = Visibility.Visible;
                            // Called directly to match the username and password boxes' enabled
                            // state to the checkbox; the method reads only the checkbox, so null
                            // arguments do no harm.
                            cbRTMPUseAuthentication_Click(null, null);
                            break;
                        case "shoutcast":
                            this.list.IsEnabled = false;
                            this.buttons.Visibility = Visibility.Collapsed;
                            this.add_shoutcast.Visibility = Visibility.Visible;
                            break;
                        case "icecast":
                            this.list.IsEnabled = false;
                            this.buttons.Visibility = Visibility.Collapsed;
                            this.add_icecast.Visibility = Visibility.Visible;
                            break;
                        case "wowza":
                            this.list.IsEnabled = false;
                            this.buttons.Visibility = Visibility.Collapsed;
                            this.add_wowza.Visibility = Visibility.Visible;
                            break;
                        case "wm":
                            this.list.IsEnabled = false;
                            this.buttons.Visibility = Visibility.Collapsed;
                            this.add_wm.Visibility = Visibility.Visible;
                            break;
                    }
                }
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Only shows the confirmation panel; OnRemoveStreamInstance removes the stream once the
        /// user confirms.
        /// </summary>
        private void OnRemoveStream(object sender, RoutedEventArgs e)
        {
            this.buttons.Visibility = Visibility.Collapsed;
            this.delete_canvas.Visibility = Visibility.Visible;
        }
        /// <summary>
        /// Loads the selected stream's StreamInfo into the dialog for its type and sets the editing
        /// state, so saving replaces this entry rather than adding one.
        /// </summary>
        private void OnEditStream(object sender, RoutedEventArgs e)
        {
            editingStreamName = GetName((string)list.SelectedItem);
            // The Set* methods keep dict and list in step, so a miss here means the two no longer
            // match.
            if (false == dict.ContainsKey(editingStreamName.ToLower()))
            {
                MessageBox.Show(String.Format("Internal error: Unable to retrieve stream information for '{0}'. Please refresh page and try again.", editingStreamName));
                return;
            }
            StreamInfo info = dict[editingStreamName.ToLower()];
            this.bIsEditing = true;
            switch (info.eType)
            {
                case StreamInfo.EStreamType.STREAMTYPE_HTTP:
                    this.streamNameHttp.Text = editingStreamName;
                    this.resourceId.Text = info.address;
                    // Disabling the list keeps SelectedIndex fixed while the dialog is open; the
                    // Set* methods overwrite the line at that index when the edit is saved.
                    this.list.IsEnabled = false;
                    this.buttons.Visibility = Visibility.Collapsed;
                    this.add_http.Visibility = Visibility.Visible;
                    break;
                case StreamInfo.EStreamType.STREAMTYPE_ICECAST:
                    this.streamNameIcecast.Text = editingStreamName;
                    this.icecastAddress.Text = info.address;
                    this.icecastUsername.Text = info.sourceuser;
                    // The icecast record reuses StreamInfo's shoutcast* fields for password, name,
                    // genre, URL and public flag.
                    this.icecastPassword.Text = info.shoutcastPwd;
                    this.icecastName.Text = info.shoutcastName;
                    this.icecastGenre.Text = info.shoutcastGenre;
                    this.icecastUrl.Text = info.shoutcastUrl;
                    this.cbIcecastStreamPublic.IsChecked = info.shoutcastPublic;
                    this.icecastMountPoint.Text = info.mountpoint;
                    this.icecastAdminUser.Text = info.adminuser;
                    this.icecastAdminPass.Text = info.adminpass;
                    this.SelectComboBoxItem(this.cmbMetadataIcecast, info.metadata);
                    this.list.IsEnabled = false;
                    this.buttons.Visibility = Visibility.Collapsed;
                    this.add_icecast.Visibility = Visibility.Visible;
                    break;
                case StreamInfo.EStreamType.STREAMTYPE_RTMP:
                    this.streamNameRTMP.Text = editingStreamName;
                    this.rtmpAddress.Text = info.address;
                    this.rtmpPort.Text = string.Format("{0}", info.port);
                    // The RTMP record keeps its stream name in mountpoint and its credentials in
                    // adminuser and adminpass.
                    this.rtmpStream.Text = info.mountpoint;
                    this.rtmpPath.Text = info.path;
                    this.rtmpUsername.Text = info.adminuser;
                    this.rtmpPassword.Text = info.adminpass;
                    this.cbRTMPUseAuthentication.IsChecked = info.useAuthentication;
                    // Runs after IsChecked is set, so the credential boxes' enabled state follows
                    // the loaded flag.
                    cbRTMPUseAuthentication_Click(null, null);
                    this.SelectComboBoxItem(this.cmbMetadataRTMP, info.metadata);
                    this.list.IsEnabled = false;
                    this.buttons.Visibility = Visibility.Collapsed;
                    this.add_rtmp.Visibility = Visibility.Visible;
                    break;
                case StreamInfo.EStreamType.STREAMTYPE_SHOUTCAST:
                    this.streamNameShoutcast.Text = editingStreamName;
                    this.shoutcastAddress.Text = info.address;
                    this.shoutcastPassword.Text = info.shoutcastPwd;
                    this.shoutcastName.Text = info.shoutcastName;
                    this.shoutcastGenre.Text = info.shoutcastGenre;
                    this.shoutcastUrl.Text = info.shoutcastUrl;
                    this.cbShoutcastStreamPublic.IsChecked = info.shoutcastPublic;
                    // Only version 2 counts as v2. Any other stored version, including 0, checks
                    // the v1 box and blanks and greys the stream ID.
                    this.cbShoutcastV1Protocol.IsChecked = (info.shoutcastVersion == 2) ? false : true;
                    if (info.shoutcastVersion == 2)
                    {
                        this.shoutcastStreamId.IsEnabled = true;
                        this.shoutcastStreamId.Background = new SolidColorBrush(Colors.White);
                        this.shoutcastStreamId.Text = String.Format("{0}", info.shoutcastStreamId);
                    }
                    else
                    {
                        this.shoutcastStreamId.IsEnabled = false;
                        this.shoutcastStreamId.Background = new SolidColorBrush(Colors.LightGray);
                        this.shoutcastStreamId.Text = "";
                    }
                    this.SelectComboBoxItem(this.cmbMetadataShoutcast, info.metadata);
                    this.list.IsEnabled = false;
                    this.buttons.Visibility = Visibility.Collapsed;
                    this.add_shoutcast.Visibility = Visibility.Visible;
                    break;
                case StreamInfo.EStreamType.STREAMTYPE_WOWZA:
                    this.streamNameWowza.Text = editingStreamName;
                    this.wowzaLocalPort.Text = String.Format("{0}", info.wowzaPort);
                    this.SelectComboBoxItem(this.cmbMetadataWowza, info.metadata);
                    this.list.IsEnabled = false;
                    this.buttons.Visibility = Visibility.Collapsed;
                    this.add_wowza.Visibility = Visibility.Visible;
                    break;
                case StreamInfo.EStreamType.STREAMTYPE_WM:
                    this.streamNameWM.Text = editingStreamName;
                    this.chkUseLocalPort.IsChecked = info.useWMLocalPort;
                    if ( info.useWMLocalPort )
                    {
                        this.wmLocalPort.IsEnabled = true;
                        this.wmLocalPort.Background = new SolidColorBrush(Colors.White);
                        // The WM record reuses wowzaPort for its local port. An option whose flag
                        // is off shows empty, greyed boxes.
                        this.wmLocalPort.Text = String.Format("{0}", info.wowzaPort);
                        this.wmMaxClients.IsEnabled = true;
                        this.wmMaxClients.Background = new SolidColorBrush(Colors.White);
                        this.wmMaxClients.Text = String.Format("{0}", info.nWmMaxClients);
                    }
                    else
                    {
                        this.wmLocalPort.IsEnabled = false;
                        this.wmLocalPort.Background = new SolidColorBrush(Colors.LightGray);
                        this.wmLocalPort.Text = "";
                        this.wmMaxClients.IsEnabled = false;
                        this.wmMaxClients.Background = new SolidColorBrush(Colors.LightGray);
                        this.wmMaxClients.Text = "";
                    }
                    this.chkUseWMServer.IsChecked = info.useWMAddress;
                    if ( info.useWMAddress )
                    {
                        this.wmServerAddress.IsEnabled = true;
                        this.wmServerAddress.Background = new SolidColorBrush(Colors.White);
                        this.wmServerAddress.Text = info.address;
                    }
                    else
                    {
                        this.wmServerAddress.IsEnabled = false;
                        this.wmServerAddress.Background = new SolidColorBrush(Colors.LightGray);
                        this.wmServerAddress.Text = "";
                    }
                    this.chkWmUseAuthentication.IsChecked = info.useAuthentication;
                    if ( info.useAuthentication )
                    {
                        this.wmUsername.IsEnabled = true;
                        this.wmUsername.Background = new SolidColorBrush(Colors.White);
                        this.wmUsername.Text = info.adminuser;
                        this.wmPassword.IsEnabled = true;
                        this.wmPassword.Background = new SolidColorBrush(Colors.White);
                        this.wmPassword.Text = info.adminpass;
                    }
                    else
                    {
                        this.wmUsername.IsEnabled = false;
                        this.wmUsername.Background = new SolidColorBrush(Colors.LightGray);
                        this.wmUsername.Text = "";
                        this.wmPassword.IsEnabled = false;
                        this.wmPassword.Background = new SolidColorBrush(Colors.LightGray);
                        this.wmPassword.Text = "";
                    }
                    this.list.IsEnabled = false;
                    this.buttons.Visibility = Visibility.Collapsed;
                    this.add_wm.Visibility = Visibility.Visible;
                    break;
                // Reached for STREAMTYPE_INVALID, the default of a StreamInfo whose type was never
                // set.
                default:
                    MessageBox.Show("Internal error: Stream type is not recognized. Please refresh page and try again.");
                    break;
            }
        }
        private void OnResourceIdChange(object sender, TextChangedEventArgs e)
        {
            // Refreshes the full URL preview on every keystroke.
            this.fullURLHttp.Text = GetFullHttpURL(this.resourceId.Text);
        }
        private string GetFullHttpURL(string resId)
        {
            string rep = new Regex(@"[^a-zA-Z0-9_\.]").Replace(resId, "_");
            return streamServerAddress + rep;
        }
        private void OnSaveHttp(object sender, RoutedEventArgs e)
        {
            if (!this.ValidateStreamName(this.streamNameHttp.Text))
                return;
            // Only emptiness is checked here; any other characters are accepted and then
            // sanitized.
            if (resourceId.Text.Length == 0)
            {
                MessageBox.Show("Please enter a resource id for the stream.");
                return;
            }
            SetHttpStream(this.streamNameHttp.Text, this.resourceId.Text);
            HideDialog();
        }
        /// <summary>
        /// Used both by the constructor, which appends, and by OnSaveHttp. The stored address is
        /// the sanitized id. The display line sanitizes resId again, which gives the same text
        /// because sanitizing twice changes nothing.
        /// </summary>
        private void SetHttpStream(string streamName, string resId)
        {
            StreamInfo info = new StreamInfo();
            info.eType = StreamInfo.EStreamType.STREAMTYPE_HTTP;
            info.streamName = streamName;
            info.address = new Regex(@"[^a-zA-Z0-9_\.]").Replace(resId, "_");
            // Removing the old key first lets a rename or a case-only change succeed. Add throws
            // ArgumentException if the new key is already present; ValidateStreamName rules that
            // out for dialog saves.
            if (bIsEditing)
                dict.Remove(editingStreamName.ToLower());
            dict.Add(streamName.ToLower(), info);
            // add HTTP strm to list
            string str = streamName + ", " + GetFullHttpURL(resId) + " (HTTP)";
            // The line at SelectedIndex is the one OnEditStream opened, because the list stays
            // disabled until HideDialog.
            if (bIsEditing)
                this.list.Items[this.list.SelectedIndex] = str;
            else
                this.list.Items.Add(str);
        }
        private void OnCancelHttp(object sender, RoutedEventArgs e)
        {
            HideDialog();
        }
        private void OnSaveRTMP(object sender, RoutedEventArgs e)
        {
            if (!this.ValidateStreamName(this.streamNameRTMP.Text))
                return;
            if (this.rtmpAddress.Text.Length == 0)
            {
                MessageBox.Show("Please enter the address of the RTMP server.");
                return;
            }
            // Username and password are required only when authentication is turned on.
            if ( (bool)this.cbRTMPUseAuthentication.IsChecked )
            {
                if ( this.rtmpUsername.Text.Length == 0 )
                {
                    MessageBox.Show("Please enter the RTMP username.");
                    return;
                }
                if ( this.rtmpPassword.Text.Length == 0 )
                {
                    MessageBox.Show("Please enter the RTMP password.");
                    return;
                }
            }
            // The digits-only test runs before uint.Parse because Parse also accepts surrounding
            // spaces and a sign. A digit string too large for uint makes Parse throw, which leaves
            // 0, and the range check rejects it; for example "99999999999" becomes 0 and shows the
            // error.
            Regex rxInt = new Regex( "^[0-9]+$" );
            if (false == rxInt.IsMatch(this.rtmpPort.Text) )
            {
                MessageBox.Show("The RTMP port number was not understood. Please use a number between 1 to 65354. The default port number is 1935.");
                return;
            }
            uint nPort;
            try
            {
                nPort = uint.Parse(this.rtmpPort.Text);
            }
            catch (Exception)
            {
                nPort = 0;
            }
            if (0 == nPort || nPort > 65354)
            {
                MessageBox.Show("The RMTP port must be a number between 1 to 65354. The default port number is 1935.");
                return;
            }
            string metadata = (this.cmbMetadataRTMP.SelectedIndex >= 0) ? (string)this.cmbMetadataRTMP.SelectedItem : "<none>";
            SetRTMP(this.streamNameRTMP.Text, this.rtmpAddress.Text, nPort, this.rtmpPath.Text, this.rtmpStream.Text, metadata, (bool)this.cbRTMPUseAuthentication.IsChecked, this.rtmpUsername.Text, this.rtmpPassword.Text);
            HideDialog();
        }
        private void OnCancelRTMP(object sender, RoutedEventArgs e)
        {
            HideDialog();
        }
        /// <summary>
        /// Builds an RTMP record, then replaces or appends the dict entry and list line in the same
        /// way as the other Set* methods. The list line shows only the name and server address.
        /// </summary>
        private void SetRTMP(string streamName, string address, uint nPort, string path, string mountpoint, string metadata, bool useAuthentication, string username, string password )
        {
            StreamInfo info = new StreamInfo();
            info.eType = StreamInfo.EStreamType.STREAMTYPE_RTMP;
            info.streamName = streamName;
            info.address = address;
            info.port = nPort;
            info.mountpoint = mountpoint;
            info.metadata = metadata;
            info.path = path;
            info.adminuser = username;
            info.adminpass = password;
            info.useAuthentication = useAuthentication;
            if (bIsEditing)
                dict.Remove(editingStreamName.ToLower());
            dict.Add(streamName.ToLower(), info);
            // add RTMP strm to list
            string str = streamName + ", " + address + " (RTMP)";
            if (bIsEditing)
                this.list.Items[this.list.SelectedIndex] = str;
            else
                this.list.Items.Add(str);
        }
        private void OnSaveShoutcast(object sender, RoutedEventArgs e)
        {
            if ( !this.ValidateStreamName( this.streamNameShoutcast.Text ) )
                return;
            if ( this.shoutcastAddress.Text.Length == 0 )
            {
                MessageBox.Show( "Please enter the address of the SHOUTcast server." );
                return;
            }
            // A v1 stream keeps stream ID 1, and only v2 reads and checks the box. TryParse fails
            // on anything that is not a uint, and the upper bound is int.MaxValue.
            uint nStreamId = 1;
            if ( false == (bool)this.cbShoutcastV1Protocol.IsChecked )
            {
                bool bParsed = UInt32.TryParse(this.shoutcastStreamId.Text, out nStreamId);
                if (bParsed == false || 0 == nStreamId || nStreamId > 2147483647)
                {
                    MessageBox.Show("Cannot parse the stream ID. Please use a number between 1 to 2147483647.");
                    return;
                }
            }
            string metadata = (this.cmbMetadataShoutcast.SelectedIndex >= 0) ? (string)this.cmbMetadataShoutcast.SelectedItem : "<none>";
            // The v1 checkbox decides the version: checked gives 1, unchecked gives 2.
            SetShoutcast(((bool)this.cbShoutcastV1Protocol.IsChecked) ? 1u : 2u, this.streamNameShoutcast.Text, this.shoutcastAddress.Text, nStreamId, this.shoutcastPassword.Text, this.shoutcastName.Text, this.shoutcastGenre.Text, metadata, (bool)this.cbShoutcastStreamPublic.IsChecked, this.shoutcastUrl.Text);
            HideDialog();
        }
        /// <summary>
        /// Unlike the icecast record, this one keeps a version and a stream ID and has no
        /// mountpoint or user fields.
        /// </summary>
        private void SetShoutcast(uint version, string streamName, string address, uint streamId, string pwd, string shName, string genre, string metadata, bool isPublic, string url)
        {
            StreamInfo info = new StreamInfo();
            info.eType = StreamInfo.EStreamType.STREAMTYPE_SHOUTCAST;
            info.streamName = streamName;
            info.address = address;
            info.shoutcastStreamId = streamId;
            info.shoutcastPwd = pwd;
            info.shoutcastName = shName;
            info.shoutcastGenre = genre;
            info.shoutcastUrl = url;
	    info.shoutcastVersion = version;
            info.shoutcastPublic = isPublic;
            info.metadata = metadata;
            if (bIsEditing)
                dict.Remove(editingStreamName.ToLower());
            dict.Add(streamName.ToLower(), info);
            // add SHOUTcast strm to list
            string str = streamName + ", " + address + " (SHOUTcast)";
            if (bIsEditing)
                this.list.Items[this.list.SelectedIndex] = str;
            else
                this.list.Items.Add(str);
        }
        private void OnCancelShoutcast(object sender, RoutedEventArgs e)
        {
            HideDialog();
        }
        private void OnSaveIcecast(object sender, RoutedEventArgs e)
        {
            if (!this.ValidateStreamName(this.streamNameIcecast.Text))
                return;
            // Only the address is required; mountpoint, users and descriptive fields may be empty.
            if (this.icecastAddress.Text.Length == 0)
            {
                MessageBox.Show("Please enter the address of the ICEcast server.");
                return;
            }
            string metadata = (this.cmbMetadataIcecast.SelectedIndex >= 0) ? (string)this.cmbMetadataIcecast.SelectedItem : "<none>";
            SetIcecast(this.streamNameIcecast.Text, this.icecastAddress.Text, this.icecastMountPoint.Text, this.icecastUsername.Text, this.icecastPassword.Text, this.icecastName.Text, this.icecastGenre.Text, metadata, this.icecastAdminUser.Text, this.icecastAdminPass.Text, (bool)this.cbIcecastStreamPublic.IsChecked, this.icecastUrl.Text);
            HideDialog();
        }
        /// <summary>
        /// The list line joins address and mountpoint with a slash; for example "srv:8000" and
        /// "live" appear as "srv:8000/live".
        /// </summary>
        private void SetIcecast(string streamName, string address, string mountpoint, string sourceuser, string pwd, string shName, string genre, string metadata, string adminuser, string adminpass, bool isPublic, string url)
        {
            StreamInfo info = new StreamInfo();
            info.eType = StreamInfo.EStreamType.STREAMTYPE_ICECAST;
            info.metadata = metadata;
            info.streamName = streamName;
            info.address = address;
            info.sourceuser = sourceuser;
            info.shoutcastPwd = pwd;
            info.shoutcastName = shName;
            info.shoutcastGenre = genre;
            info.shoutcastUrl = url;
            info.shoutcastPublic = isPublic;
            info.adminuser = adminuser;
            info.adminpass = adminpass;
            info.mountpoint = mountpoint;
            if (bIsEditing)
                dict.Remove(editingStreamName.ToLower());
            dict.Add(streamName.ToLower(), info);
            // add ICEcast strm to list
            string str = String.Format( "{0}, {1}/{2} (ICEcast)", streamName, address, mountpoint);
            if (bIsEditing)
                this.list.Items[this.list.SelectedIndex] = str;
            else
                this.list.Items.Add(str);
        }
        private void OnCancelIcecast(object sender, RoutedEventArgs e)
        {
            HideDialog();
        }
        /// <summary>
        /// Checks the port box as the user types. Empty input clears both the error shading and the
        /// preview. Digits from 1 to 65354 show a preview such as "host:8086". Anything else shades
        /// the box yellow and clears the preview.
        /// </summary>
        private void OnWowzaPortChange(object sender, TextChangedEventArgs e)
        {
            if (0 == wowzaLocalPort.Text.Length)
            {
                // Brushes change only when wowzaPortError flips, not on every keystroke.
                if (wowzaPortError)
                {
                    this.wowzaPortError = false;
                    this.wowzaLocalPort.Background = new SolidColorBrush(Colors.White);
                }
                if (wowzaLocalURL.Text.Length > 0)
                    wowzaLocalURL.Text = "";
                return;
            }
            Regex rxInt = new Regex("^[0-9]+$");
            if (rxInt.IsMatch(this.wowzaLocalPort.Text))
            {
                uint nPort;
                try
                {
                    nPort = uint.Parse(this.wowzaLocalPort.Text);
                }
                catch (Exception)
                {
                    nPort = 0;
                }
                if (0 == nPort || nPort > 65354)
                {
                    if (!wowzaPortError)
                    {
                        this.wowzaPortError = true;
                        this.wowzaLocalPort.Background = new SolidColorBrush(Colors.Yellow);
                        if (wowzaLocalURL.Text.Length > 0)
                            wowzaLocalURL.Text = "";
                    }
                }
                else
                {
                    if (wowzaPortError)
                    {
                        wowzaPortError = false;
                        this.wowzaLocalPort.Background = new SolidColorBrush(Colors.White);
                    }
                    this.wowzaLocalURL.Text = wowzaRootUrl + String.Format(":{0}", nPort);
                }
            }
            else
            {
                if (!wowzaPortError)
                {
                    wowzaPortError = true;
                    this.wowzaLocalPort.Background = new SolidColorBrush(Colors.Yellow);
                    if (wowzaLocalURL.Text.Length > 0)
                        wowzaLocalURL.Text = "";
                }
            }
        }
        /// <summary>
        /// Same host:port form as the live preview in OnWowzaPortChange.
        /// </summary>
        private string GetWowzaUrl(uint nPort)
        {
            return wowzaRootUrl + String.Format(":{0}", nPort);
        }
        /// <summary>
        /// Repeats the port checks because the live handler only shades the box and does not block
        /// saving.
        /// </summary>
        private void OnSaveWowza(object sender, RoutedEventArgs e)
        {
            if (!this.ValidateStreamName(this.streamNameWowza.Text))
                return;
            Regex rxInt = new Regex("^[0-9]+$");
            if (false == rxInt.IsMatch(this.wowzaLocalPort.Text))
            {
                MessageBox.Show("The local port number was not understood. Please use a number between 1 to 65354.");
                return;
            }
            uint nPort;
            try
            {
                nPort = uint.Parse(this.wowzaLocalPort.Text);
            }
            catch (Exception)
            {
                nPort = 0;
            }
            if (0 == nPort || nPort > 65354)
            {
                MessageBox.Show("The local port number must be a number between 1 to 65354.");
                return;
            }
            string metadata = (this.cmbMetadataWowza.SelectedIndex >= 0) ? (string)this.cmbMetadataWowza.SelectedItem : "<none>";
            SetWowza(this.streamNameWowza.Text, nPort, metadata);
            HideDialog();
        }
        /// <summary>
        /// A wowza record carries only port and metadata; its address stays "" from StreamInfo's
        /// initializer.
        /// </summary>
        private void SetWowza(string streamName, uint nPort, string metadata)
        {
            StreamInfo info = new StreamInfo();
            info.eType = StreamInfo.EStreamType.STREAMTYPE_WOWZA;
            info.streamName = streamName;
            info.wowzaPort = nPort;
            info.metadata = metadata;
            if (bIsEditing)
                dict.Remove(editingStreamName.ToLower());
            dict.Add(streamName.ToLower(), info);
            // add Wowza strm to list
            string str = streamName + ", " + GetWowzaUrl(nPort) + " (Wowza)";
            if (bIsEditing)
                this.list.Items[this.list.SelectedIndex] = str;
            else
                this.list.Items.Add(str);
        }
        private void OnCancelWowza(object sender, RoutedEventArgs e)
        {
            HideDialog();
        }
        /// <summary>
        /// At least one delivery path must be chosen. Only the chosen paths' inputs are checked,
        /// and the others are stored as 0 or "".
        /// </summary>
        private void OnSaveWM(object sender, RoutedEventArgs e)
        {
            if (!this.ValidateStreamName(this.streamNameWM.Text))
                return;
            bool bUseLocalPort = (bool)this.chkUseLocalPort.IsChecked;
            bool bUseWMServer = (bool)this.chkUseWMServer.IsChecked;
            bool bUseWMAuthentication = (bool)this.chkWmUseAuthentication.IsChecked;
            if ( false == bUseLocalPort && false == bUseWMServer )
            {
                MessageBox.Show("You must select at least one delivery method, pull from local port or push to server address.");
                return;
            }
            uint nPort = 0, nMaxClients = 0;
            if (bUseLocalPort)
            {
                Regex rxInt = new Regex("^[0-9]+$");
                if ( rxInt.IsMatch(this.wmLocalPort.Text) )
                {
                    // A digit string too long for uint leaves 0, an out-of-range port.
                    UInt32.TryParse(this.wmLocalPort.Text, out nPort);
                    if (nPort < 1 || nPort > 65534)
                    {
                        MessageBox.Show("The port number is out of range. Please use a number between 1 and 65354.");
                        return;
                    }
                }
                else
                {
                    MessageBox.Show("The port number could not be parsed. Please use a number between 1 and 65354.");
                    return;
                }
                // Max clients must be digits, fit in a uint and be non-zero; TryParse returning
                // false covers overflow.
                if (rxInt.IsMatch(this.wmMaxClients.Text) && UInt32.TryParse(this.wmMaxClients.Text, out nMaxClients))
                {
                    if (0 == nMaxClients)
                    {
                        MessageBox.Show("The maximum allowed client connections to the encoder cannot be zero. Please use a small number here (~1-10).");
                        return;
                    }
                }
                else
                {
                    MessageBox.Show("The maximum allowed client connections to the encoder could not be parsed. Please use a small number (~1-10).");
                    return;
                }
            }
            string strServerAddress = "";
            if (bUseWMServer)
            {
                // Leading and trailing runs of the space character are removed; other whitespace
                // is kept.
                strServerAddress = new Regex("^[ ]+").Replace(this.wmServerAddress.Text, "");
                strServerAddress = new Regex("[ ]+$").Replace(strServerAddress, "");
                if (strServerAddress.Length == 0)
                {
                    MessageBox.Show("The server address is not filled in. Please enter a server address (or uncheck the Use checkbox).");
                    return;
                }
            }
            if ( bUseWMAuthentication )
            {
                // Credentials are checked after trimming, so entries that hold only whitespace are
                // rejected.
                string strUsername = this.wmUsername.Text.Trim();
                string strPassword = this.wmPassword.Text.Trim();
                if (String.IsNullOrEmpty(strUsername) || String.IsNullOrEmpty(strPassword))
                {
                    MessageBox.Show("Please enter the stream username and password (or uncheck the Use checkbox).");
                    return;
                }
            }
            SetWM(this.streamNameWM.Text, bUseLocalPort, nPort, nMaxClients, bUseWMServer, strServerAddress, bUseWMAuthentication, this.wmUsername.Text, this.wmPassword.Text);
            HideDialog();
        }
        /// <summary>
        /// The display line lists the chosen paths in a fixed order. Example: local port 8080 plus
        /// server "srv" gives "wm1, host:8080, srv (WM)", while the server alone gives "wm1, srv
        /// (WM)".
        /// </summary>
        private void SetWM(string streamName, bool bUseLocalPort, uint nPort, uint nMaxClients, bool bUseServerAddress, string serverAddress, bool bUseAuthentication, string username, string password)
        {
            StreamInfo info = new StreamInfo();
            info.eType = StreamInfo.EStreamType.STREAMTYPE_WM;
            info.streamName = streamName;
            info.address = serverAddress;
            info.useWMAddress = bUseServerAddress;
            info.useWMLocalPort = bUseLocalPort;
            info.wowzaPort = nPort; // Use same field for Wowza+WM
            info.nWmMaxClients = nMaxClients;
            info.useAuthentication = bUseAuthentication;
            info.adminuser = username;
            info.adminpass = password;
            if (bIsEditing)
                dict.Remove(editingStreamName.ToLower());
            dict.Add(streamName.ToLower(), info);
            // add WM strm to list
            string str = streamName;
            if ( info.useWMLocalPort )
                str = str + ", " + String.Format("{0}:{1}", wowzaRootUrl, info.wowzaPort);
            if ( info.useWMAddress )
                str = str + ", " + serverAddress;
            str = str + " (WM)";
            if (bIsEditing)
                this.list.Items[this.list.SelectedIndex] = str;
            else
                this.list.Items.Add(str);
        }
        private void OnCancelWM(object sender, RoutedEventArgs e)
        {
            HideDialog();
        }
        /// <summary>
        /// Removes the dict entry named by the selected line, then the line itself. Both steps read
        /// the current selection, so a line must still be selected.
        /// </summary>
        private void OnRemoveStreamInstance(object sender, RoutedEventArgs e)
        {
            string name = GetName((string)list.SelectedItem);
            dict.Remove(name.ToLower());
            list.Items.RemoveAt(this.list.SelectedIndex);
            HideDialog();
        }
        private void OnCancelRemoveStreamInstance(object sender, RoutedEventArgs e)
        {
            HideDialog();
        }
        /// <summary>
        /// Recomputes the allowed range from the format Tag and the channel Tag, updates the label,
        /// and resets a non-empty out-of-range bitrate to the minimum. Example: stereo
        /// AUD_OBJ_TYP_HEAAC allows 24–96, so "128" becomes "24"; text that fails to parse counts
        /// as 0 and is reset too unless the range starts at 0.
        /// </summary>
        private void OnAacFormatChange(object sender, SelectionChangedEventArgs e)
        {
            if (this.cmbMpegAAC.SelectedIndex >= 0)
            {
                uint fIndex = (this.cmbMpegAAC.SelectedIndex >= 0) ? UInt32.Parse((string)((ComboBoxItem)this.cmbMpegAAC.SelectedItem).Tag) : 0;
                // The channel is forced before its Tag is read below, so the range is computed
                // with the forced value.
                if (5 == fIndex)
                {
                    cmbChan.SelectedIndex = 1; // index 5 means PS, must be stereo
                    cmbChan.IsEnabled = false;
                }
                else
                {
                    cmbChan.IsEnabled = true;
                }
                // Tags must be numeric strings, because UInt32.Parse throws otherwise. With no
                // channel selected, nChan is 0, which SetByIndex treats as stereo.
                uint nAACChan = (this.cmbChan.SelectedIndex >= 0) ? UInt32.Parse((string)((ComboBoxItem)this.cmbChan.SelectedItem).Tag) : 0;
                aacBitrate.SetByIndex(fIndex, nAACChan);
                lblBitrate.Text = "Bitrate (" + aacBitrate.GetRangeText() + " kbps):";
                // An empty box is left empty; OnSaveAllChanges then reads it as 0.
                if (this.tbBitrate.Text.Length > 0)
                {
                    uint nBitrate;
                    try
                    {
                        nBitrate = uint.Parse( this.tbBitrate.Text );
                    }
                    catch (Exception)
                    {
                        nBitrate = 0;
                    }
                    if ( false == aacBitrate.IsValid(nBitrate) )
                    {
                        this.tbBitrate.Text = String.Format( "{0}", aacBitrate.GetMin() );
                    }
                }
            }
        }
        /// <summary>
        /// Same range update as OnAacFormatChange, driven by the channel combo. With no format
        /// selected, the format number is 0, AUD_OBJ_TYP_LC.
        /// </summary>
        private void OnAacChanChange(object sender, SelectionChangedEventArgs e)
        {
            uint fIndex = (this.cmbMpegAAC.SelectedIndex >= 0) ? UInt32.Parse((string)((ComboBoxItem)this.cmbMpegAAC.SelectedItem).Tag) : 0;
            uint nAACChan = (this.cmbChan.SelectedIndex >= 0) ? UInt32.Parse((string)((ComboBoxItem)this.cmbChan.SelectedItem).Tag) : 0;
            aacBitrate.SetByIndex(fIndex, nAACChan);
            lblBitrate.Text = "Bitrate (" + aacBitrate.GetRangeText() + " kbps):";
            if (this.tbBitrate.Text.Length > 0)
            {
                uint nBitrate;
                try
                {
                    nBitrate = uint.Parse(this.tbBitrate.Text);
                }
                catch (Exception)
                {
                    nBitrate = 0;
                }
                if (false == aacBitrate.IsValid(nBitrate))
                {
                    this.tbBitrate.Text = String.Format("{0}", aacBitrate.GetMin());
                }
            }
        }
        /// <summary>
        /// Closes every dialog and the delete panel, restores the main buttons and re-enables the
        /// list. Setting cmbStreamType back to 0 means that picking the same type again is still a
        /// selection change.
        /// </summary>
        private void HideDialog()
        {
            this.add_http.Visibility = Visibility.Collapsed;
            this.add_rtmp.Visibility = Visibility.Collapsed;
            this.add_shoutcast.Visibility = Visibility.Collapsed;
            this.add_icecast.Visibility = Visibility.Collapsed;
            this.add_wowza.Visibility = Visibility.Collapsed;
            this.add_wm.Visibility = Visibility.Collapsed;
            this.delete_canvas.Visibility = Visibility.Collapsed;
            this.buttons.Visibility = Visibility.Visible;
            this.cmbStreamType.SelectedIndex = 0;
            this.list.IsEnabled = true;
        }
        /// <summary>
        /// Rejects empty names, commas (GetName splits list lines at the first comma) and slashes.
        /// It then checks uniqueness without regard to case against dict's lowercased keys.
        /// </summary>
        private bool ValidateStreamName(string streamName)
        {
            if ( streamName.Length == 0 )
            {
                MessageBox.Show("Please specify a name for this stream.");
                return false;
            }
            if ( -1 != streamName.IndexOf( ',' ) )
            {
                MessageBox.Show( "Please do not use commas in the stream name." );
                return false;
            }
            if ((-1 != streamName.IndexOf('/')) || (-1 != streamName.IndexOf('\\')))
            {
                MessageBox.Show("Please do not use slashes in the stream name.");
                return false;
            }
            // The duplicate check is skipped when an edit keeps the same name in any case, because
            // that key is about to be replaced.
            if (!bIsEditing || streamName.ToLower() != editingStreamName.ToLower())
            {
                if ( this.dict.ContainsKey( streamName.ToLower() ) )
                {
                    MessageBox.Show( "Another stream is using the same name. Please use unique stream names." );
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// Returns the text before the first comma, or the whole line when there is no comma or the
        /// comma is the first character.
        /// </summary>
        private string GetName(string strListLine)
        {
            int nComma = strListLine.IndexOf(",");
            return (nComma > 0) ? strListLine.Substring(0, nComma) : strListLine;
        }
        /// <summary>
        /// Validates the encoder name, copies the form into fields, checks the AAC settings in AAC
        /// mode, then posts. The save button stays disabled until ReqGetResponse reports a failure.
        /// </summary>
        private void OnSaveAllChanges(object sender, RoutedEventArgs e)
        {
            if ( this.encoderName.Text.Length == 0 )
            {
                MessageBox.Show( "Please enter a name for this encoder instance." );
                return;
            }
            if ( this.encoderName.Text.IndexOf('\\') >= 0 || this.encoderName.Text.IndexOf('/') >= 0 )
            {
                MessageBox.Show( "Please do not use slashes in the encoder name." );
                return;
            }
            // dictEncName holds only the other instances' names, so keeping the current name
            // passes. This test is case-sensitive, unlike the stream-name test.
            if (dictEncName.ContainsKey(encoderName.Text))
            {
                MessageBox.Show( "Another encoder instance is already using this name. Please select a unique name." );
                return;
            }
            this.strEncoderName = this.encoderName.Text;
            // MP3 and AAC values are both captured whatever the mode; ReqSendRequest picks which
            // of them to send.
            this.strAudioSource = (this.cmbAudioSource.SelectedIndex >= 0) ? ((string)this.cmbAudioSource.SelectedItem) : "";
            this.strPreset = (this.cmbPreset.SelectedIndex >= 0) ? ((string)this.cmbPreset.SelectedItem) : "";
            this.strMp3Format = (this.cmbMpeg.SelectedIndex >= 0) ? ((string)this.cmbMpeg.SelectedItem) : "";
            this.strAacFormat = (this.cmbMpegAAC.SelectedIndex >= 0) ? ((string)((ComboBoxItem)this.cmbMpegAAC.SelectedItem).Content) : "";
            // Bitrate text that fails to parse becomes 0, which fails IsValid for every range
            // whose minimum is above 0.
            try
            {
                nAacBitrate = uint.Parse(tbBitrate.Text);
            }
            catch (Exception)
            {
                nAacBitrate = 0;
            }
            // 9999 is the no-format marker checked just below.
            nAacChannels = (this.cmbChan.SelectedIndex >= 0) ? UInt32.Parse((string)((ComboBoxItem)this.cmbChan.SelectedItem).Tag) : 0;
            nAacFormatIndex = (this.cmbMpegAAC.SelectedIndex >= 0) ? UInt32.Parse((string)((ComboBoxItem)this.cmbMpegAAC.SelectedItem).Tag) : 9999;
            transportformat = (this.cmbAACTransport.SelectedIndex);
            if ( eEditMode == EAppletMode.EDIT_AAC )
            {
                if (nAacFormatIndex == 9999)
                {
                    MessageBox.Show("The selected encoder mode is not valid. Please select another mode.");
                    return;
                }
                if (false == aacBitrate.IsValid(nAacBitrate))
                {
                    MessageBox.Show("The selected bitrate is not valid for the selected encoder mode. Please select another bitrate.");
                    return;
                }
            }
            // The posted AAC label gains bitrate and channels; for example content "X" with 128
            // and 2 gives "X, 128 kbps, stereo". Any channel count other than 1 reads as stereo.
            if ( this.strAacFormat.Length > 0 )
                this.strAacFormat = String.Format("{0}, {1} kbps, {2}", this.strAacFormat, this.nAacBitrate, (nAacChannels==1)?"mono":"stereo");
            // Disabled so that a second post cannot start while this one is pending.
            this.btn_saveall.IsEnabled = false;
            post.PostRequest("saveencodersvc.htm", UriKind.Relative);
        }
        void SelectComboBoxItem(ComboBox cmb, string strItem)
        {
            int nSel = -1;
            for (int i = 0; i < cmb.Items.Count; i++)
            {
                if ((string)cmb.Items[i] == strItem)
                {
                    nSel = i;
                    break;
                }
            }
            if ( nSel >= 0 )
                cmb.SelectedIndex = nSel;
            else
                cmb.SelectedIndex = 0;
        }
        /// <summary>
        /// Writes a form-urlencoded body: encoder fields for the mode, then the common fields, then
        /// each stream with keys suffixed 1..n in dict's enumeration order, and last streamcount.
        /// Each pair but the last ends with "&amp;". Example with one HTTP stream:
        /// …streamname1=a&amp;streamtype1=http&amp;address1=a&amp;streamcount=1.
        /// </summary>
        void ReqSendRequest(ref StreamWriter writer)
        {
            if (EAppletMode.EDIT_MP3 == eEditMode)
            {
                writer.Write("streamtype=" + HttpUtility.UrlEncode("MP3 Stream") + "&");
                writer.Write("encodertype=" + HttpUtility.UrlEncode("MP3") + "&");
                writer.Write("encodeformat=" + HttpUtility.UrlEncode(this.strMp3Format) + "&");
            }
            else
            {
                writer.Write("streamtype=" + HttpUtility.UrlEncode("AAC Stream") + "&");
                writer.Write("encodertype=" + HttpUtility.UrlEncode("AAC") + "&");
                writer.Write("encodeformat=" + HttpUtility.UrlEncode(this.strAacFormat) + "&");
                // Numbers are written without encoding, because their digits need none.
                writer.Write("encodeformatindex=" + String.Format("{0}",nAacFormatIndex) + "&");
                writer.Write("transportformat=" + String.Format("{0}",transportformat) + "&");
                writer.Write("bitrate=" + String.Format("{0}", nAacBitrate) + "&");
                writer.Write("channels=" + String.Format("{0}", nAacChannels) + "&");
            }
            writer.Write("encodername=" + HttpUtility.UrlEncode(this.strEncoderName) + "&");
            writer.Write("audiosource=" + HttpUtility.UrlEncode(this.strAudioSource) + "&");
            writer.Write("preset=" + HttpUtility.UrlEncode(this.strPreset) + "&");
            // Counts the streams as they are written, so streamcount equals the highest suffix
            // used, or 0 when dict is empty.
            uint nStreamIdx = 0;
            foreach (StreamInfo info in dict.Values)
            {
                nStreamIdx++;
                writer.Write(String.Format("streamname{0}=", nStreamIdx) + HttpUtility.UrlEncode(info.streamName) + "&");
                switch (info.eType)
                {
                    case StreamInfo.EStreamType.STREAMTYPE_HTTP:
                        writer.Write(String.Format("streamtype{0}=http&", nStreamIdx));
                        writer.Write(String.Format("address{0}=", nStreamIdx) + HttpUtility.UrlEncode(info.address) + "&");
                        break;
                    case StreamInfo.EStreamType.STREAMTYPE_RTMP:
                        writer.Write(String.Format("streamtype{0}=rtmp&", nStreamIdx));
                        writer.Write(String.Format("address{0}=", nStreamIdx) + HttpUtility.UrlEncode(info.address) + "&");
                        writer.Write(String.Format("port{0}=", nStreamIdx) + HttpUtility.UrlEncode(String.Format("{0}", info.port)) + "&");
                        writer.Write(String.Format("rtmppath{0}=", nStreamIdx) + HttpUtility.UrlEncode(info.path) + "&");
                        writer.Write(String.Format("rtmpstream{0}=", nStreamIdx) + HttpUtility.UrlEncode(info.mountpoint) + "&");
                        writer.Write(String.Format("metadata{0}=", nStreamIdx) + HttpUtility.UrlEncode(info.metadata) + "&");
                        writer.Write(String.Format("useauth{0}={1}&", nStreamIdx, info.useAuthentication ? 1 : 0));
                        writer.Write(String.Format("username{0}=", nStreamIdx) + HttpUtility.UrlEncode(info.adminuser) + "&");
                        writer.Write(String.Format("password{0}=", nStreamIdx) + HttpUtility.UrlEncode(info.adminpass) + "&");
                        break;
                    case StreamInfo.EStreamType.STREAMTYPE_SHOUTCAST:
                        writer.Write(String.Format("streamtype{0}=shoutcast&", nStreamIdx));
                        writer.Write(String.Format("address{0}=", nStreamIdx) + HttpUtility.UrlEncode(info.address) + "&");
                        writer.Write(String.Format("shoutcastpwd{0}=", nStreamIdx) + HttpUtility.UrlEncode(info.shoutcastPwd) + "&");
                        writer.Write(String.Format("shoutcastname{0}=", nStreamIdx) + HttpUtility.UrlEncode(info.shoutcastName) + "&");
                        writer.Write(String.Format("shoutcastgenre{0}=", nStreamIdx) + HttpUtility.UrlEncode(info.shoutcastGenre) + "&");
                        writer.Write(String.Format("shoutcasturl{0}=", nStreamIdx) + HttpUtility.UrlEncode(info.shoutcastUrl) + "&");
                        // Version and stream ID are numbers appended without encoding.
                        writer.Write(String.Format("shoutcastversion{0}=", nStreamIdx) + info.shoutcastVersion + "&");
                        writer.Write(String.Format("shoutcaststreamid{0}=", nStreamIdx) + info.shoutcastStreamId + "&");
                        writer.Write(String.Format("shoutcastpub{0}={1}&", nStreamIdx, info.shoutcastPublic ? 1 : 0));
                        writer.Write(String.Format("metadata{0}=", nStreamIdx) + HttpUtility.UrlEncode(info.metadata) + "&");
                        break;
                    case StreamInfo.EStreamType.STREAMTYPE_ICECAST:
                        writer.Write(String.Format("streamtype{0}=icecast&", nStreamIdx));
                        writer.Write(String.Format("address{0}=", nStreamIdx) + HttpUtility.UrlEncode(info.address) + "&");
                        writer.Write(String.Format("shoutcastpwd{0}=", nStreamIdx) + HttpUtility.UrlEncode(info.shoutcastPwd) + "&");
                        writer.Write(String.Format("shoutcastname{0}=", nStreamIdx) + HttpUtility.UrlEncode(info.shoutcastName) + "&");
                        writer.Write(String.Format("shoutcastgenre{0}=", nStreamIdx) + HttpUtility.UrlEncode(info.shoutcastGenre) + "&");
                        writer.Write(String.Format("shoutcasturl{0}=", nStreamIdx) + HttpUtility.UrlEncode(info.shoutcastUrl) + "&");
                        writer.Write(String.Format("shoutcastpub{0}={1}&", nStreamIdx, info.shoutcastPublic ? 1 : 0));
                        writer.Write(String.Format("metadata{0}=", nStreamIdx) + HttpUtility.UrlEncode(info.metadata) + "&");
                        writer.Write(String.Format("sourceuser{0}=", nStreamIdx) + HttpUtility.UrlEncode(info.sourceuser) + "&");
                        writer.Write(String.Format("adminuser{0}=", nStreamIdx) + HttpUtility.UrlEncode(info.adminuser) + "&");
                        writer.Write(String.Format("adminpass{0}=", nStreamIdx) + HttpUtility.UrlEncode(info.adminpass) + "&");
                        writer.Write(String.Format("mountpoint{0}=", nStreamIdx) + HttpUtility.UrlEncode(info.mountpoint) + "&");
                        break;
                    case StreamInfo.EStreamType.STREAMTYPE_WOWZA:
                        writer.Write(String.Format("streamtype{0}=wowza&", nStreamIdx));
                        // The port goes under the address key, which the constructor reads back as
                        // a number.
                        writer.Write(String.Format("address{0}={1}&", nStreamIdx, info.wowzaPort));
                        writer.Write(String.Format("metadata{0}=", nStreamIdx) + HttpUtility.UrlEncode(info.metadata) + "&");
                        break;
                    case StreamInfo.EStreamType.STREAMTYPE_WM:
                        writer.Write(String.Format("streamtype{0}=wm&", nStreamIdx));
                        writer.Write(String.Format("usewmport{0}={1}&", nStreamIdx, info.useWMLocalPort ? 1 : 0));
                        writer.Write(String.Format("usewmaddress{0}={1}&", nStreamIdx, info.useWMAddress ? 1 : 0));
                        writer.Write(String.Format("wmuseauth{0}={1}&", nStreamIdx, info.useAuthentication ? 1 : 0));
                        // The three flags are always sent; the keys that depend on them are sent
                        // only when the matching flag is set.
                        if ( info.useWMLocalPort )
                        {
                            writer.Write(String.Format("wmport{0}={1}&", nStreamIdx, info.wowzaPort));
                            writer.Write(String.Format("wmmaxclients{0}={1}&", nStreamIdx, info.nWmMaxClients));
                        }
                        if ( info.useWMAddress )
                            writer.Write(String.Format("address{0}=", nStreamIdx) + HttpUtility.UrlEncode(info.address) + "&");
                        if ( info.useAuthentication )
                        {
                            writer.Write(String.Format("wmusername{0}=", nStreamIdx) + HttpUtility.UrlEncode(info.adminuser) + "&");
                            writer.Write(String.Format("wmpassword{0}=", nStreamIdx) + HttpUtility.UrlEncode(info.adminpass) + "&");
                        }
                        break;
                }
            }
            // Written last and with no trailing "&", which ends the body.
            writer.Write(String.Format("streamcount={0}", nStreamIdx));
        }
        /// <summary>
        /// Hands the reply to the Dispatcher before touching controls, since it may arrive off the
        /// UI thread. A reply of exactly "OK" navigates to main.htm. Any other text is shown, and
        /// the save button is enabled again for another attempt.
        /// </summary>
        void ReqGetResponse(string strRes)
        {
            this.Dispatcher.BeginInvoke(delegate {
                if (strRes == "OK")
                    HtmlPage.Window.Navigate(new Uri("main.htm", UriKind.Relative));
                else
                {
                    MessageBox.Show(strRes);
                    this.btn_saveall.IsEnabled = true;
                }
            }
            );
        }
        /// <summary>
        /// Enables or greys the server address box; its text stays while it is disabled.
        /// </summary>
        private void OnUseWMServer(object sender, RoutedEventArgs e)
        {
            if (this.chkUseWMServer.IsChecked.Value)
            {
                this.wmServerAddress.IsEnabled = true;
                this.wmServerAddress.Background = new SolidColorBrush(Colors.White);
            }
            else
            {
                this.wmServerAddress.IsEnabled = false;
                this.wmServerAddress.Background = new SolidColorBrush(Colors.LightGray);
            }
        }
        /// <summary>
        /// Enables or greys the port and max-clients boxes together; their text stays while they
        /// are disabled.
        /// </summary>
        private void OnUseWMLocalPort(object sender, RoutedEventArgs e)
        {
            if (this.chkUseLocalPort.IsChecked.Value)
            {
                this.wmLocalPort.IsEnabled = true;
                this.wmLocalPort.Background = new SolidColorBrush(Colors.White);
                this.wmMaxClients.IsEnabled = true;
                this.wmMaxClients.Background = new SolidColorBrush(Colors.White);
            }
            else
            {
                this.wmLocalPort.IsEnabled = false;
                this.wmLocalPort.Background = new SolidColorBrush(Colors.LightGray);
                this.wmMaxClients.IsEnabled = false;
                this.wmMaxClients.Background = new SolidColorBrush(Colors.LightGray);
            }
        }
        /// <summary>
        /// IsChecked is bool?, so false == IsChecked treats a null state like checked and disables
        /// the stream ID box.
        /// </summary>
        private void cbShoutcastV1Protocol_Click(object sender, RoutedEventArgs e)
        {
            if (false == this.cbShoutcastV1Protocol.IsChecked)
            {
                this.shoutcastStreamId.IsEnabled = true;
                this.shoutcastStreamId.Background = new SolidColorBrush(Colors.White);
            }
            else
            {
                this.shoutcastStreamId.IsEnabled = false;
                this.shoutcastStreamId.Background = new SolidColorBrush(Colors.LightGray);
            }
        }
        /// <summary>
        /// true == IsChecked treats a null state like unchecked. The method takes nothing from its
        /// arguments, which is why code calls it with nulls.
        /// </summary>
        private void cbRTMPUseAuthentication_Click(object sender, RoutedEventArgs e)
        {
            if (true == this.cbRTMPUseAuthentication.IsChecked)
            {
                this.rtmpUsername.IsEnabled = true;
                this.rtmpUsername.Background = new SolidColorBrush(Colors.White);
                this.rtmpPassword.IsEnabled = true;
                this.rtmpPassword.Background = new SolidColorBrush(Colors.White);
            }
            else
            {
                this.rtmpUsername.IsEnabled = false;
                this.rtmpUsername.Background = new SolidColorBrush(Colors.LightGray);
                this.rtmpPassword.IsEnabled = false;
                this.rtmpPassword.Background = new SolidColorBrush(Colors.LightGray);
            }
        }
        private void OnUseWMAuthentication(object sender, RoutedEventArgs e)
        {
            if (this.chkWmUseAuthentication.IsChecked.Value)
            {
                this.wmUsername.IsEnabled = true;
                this.wmUsername.Background = new SolidColorBrush(Colors.White);
                this.wmPassword.IsEnabled = true;
                this.wmPassword.Background = new SolidColorBrush(Colors.White);
            }
            else
            {
                this.wmUsername.IsEnabled = false;
                this.wmUsername.Background = new SolidColorBrush(Colors.LightGray);
                this.wmPassword.IsEnabled = false;
                this.wmPassword.Background = new SolidColorBrush(Colors.LightGray);
            }
        }
        /// <summary>
        /// Created in the constructor, with ReqSendRequest and ReqGetResponse as its callbacks.
        /// </summary>
        private Altavio.HttpPost post;
        /// <summary>
        /// Chosen once in the constructor from "editmode". It decides which format panel shows,
        /// which stream-type items remain, which checks run on save and which fields are posted.
        /// </summary>
        private EAppletMode eEditMode;
        /// <summary>
        /// One output stream, in a record shared by every type. Several fields serve more than one
        /// type: address, adminuser and adminpass (icecast admin, RTMP and WM credentials),
        /// mountpoint (icecast mountpoint, RTMP stream), wowzaPort (wowza and WM port) and
        /// shoutcast* (shoutcast and icecast).
        /// </summary>
        private class StreamInfo
        {
            public enum EStreamType
            {
                STREAMTYPE_INVALID,
                STREAMTYPE_HTTP,
                STREAMTYPE_ICECAST,
                STREAMTYPE_SHOUTCAST,
                STREAMTYPE_WOWZA,
                STREAMTYPE_WM,
                STREAMTYPE_RTMP,
            }
            public EStreamType eType;
            public string streamName = "";
            public string address = "";
            public uint port;
            public string shoutcastPwd = "";
            public string shoutcastName = "";
            public string shoutcastGenre = "";
            public string shoutcastUrl = "";
            public uint shoutcastVersion;
            public uint shoutcastStreamId;
            public bool shoutcastPublic;
            public string metadata = "";
            /// <summary>
            /// These fields have no initializer and stay null unless the Set* method for the
            /// record's type assigns them.
            /// </summary>
            public string sourceuser;
            public string adminuser;
            public string adminpass;
            public string path;
            public string mountpoint;
            public uint wowzaPort;
            public bool useWMLocalPort;
            public bool useWMAddress;
            public uint nWmMaxClients;
            public bool useAuthentication;
        }
        /// <summary>
        /// Inclusive kbps range for one AAC format and channel count. SetByIndex sets it; IsValid,
        /// GetRangeText and GetMin read it.
        /// </summary>
        class BitrateRange
        {
            /// <summary>
            /// SetByIndex casts the format number straight to this enum, so the numbering has to
            /// match the AAC combo's Tags.
            /// </summary>
            public enum AAC_OBJ_TYPE
            {
                AUD_OBJ_TYP_LC,                             // 0
                AUD_OBJ_TYP_LTP,                            // 1
                AUD_OBJ_TYP_HEAAC,                          // 2
                AUD_OBJ_TYP_ER_LC,                          // 3
                AUD_OBJ_TYP_ER_LTP,                         // 4
                AUD_OBJ_TYP_PS,                             // 5
                AUD_OBJ_TYP_MP2_LC,                         // 6
                AUD_OBJ_TYP_MP2_SBR                         // 7
            }
            private uint nMin;
            private uint nMax;
            void Set(uint min, uint max)
            {
                this.nMin = min;
                this.nMax = max;
            }
            /// <summary>
            /// nChan 1 selects the mono table, and any other value, including 0, selects stereo.
            /// AUD_OBJ_TYP_LTP, AUD_OBJ_TYP_ER_LTP and out-of-range numbers get 0–0, where only a
            /// bitrate of 0 passes. Example: AUD_OBJ_TYP_LC gives 24–160 mono and 32–320 stereo,
            /// and AUD_OBJ_TYP_PS gives 14–56 for both.
            /// </summary>
            public void SetByIndex(uint nFmtIndex, uint nChan)
            {
                if (nChan == 1)
                {
                    switch ((AAC_OBJ_TYPE)nFmtIndex)
                    {
                        case AAC_OBJ_TYPE.AUD_OBJ_TYP_LC:
                            Set(24, 160);
                            break;
                        case AAC_OBJ_TYPE.AUD_OBJ_TYP_HEAAC:
                            Set(14, 56);
                            break;
                        case AAC_OBJ_TYPE.AUD_OBJ_TYP_ER_LC:
                            Set(24, 160);
                            break;
                        case AAC_OBJ_TYPE.AUD_OBJ_TYP_PS:
                            Set(14, 56);
                            break;
                        case AAC_OBJ_TYPE.AUD_OBJ_TYP_MP2_LC:
                            Set(24, 160);
                            break;
                        case AAC_OBJ_TYPE.AUD_OBJ_TYP_MP2_SBR:
                            Set(14, 56);
                            break;
                        default:
                            Set(0, 0);
                            break;
                    }
                }
                else // stereo
                {
                    switch ((AAC_OBJ_TYPE)nFmtIndex)
                    {
                        case AAC_OBJ_TYPE.AUD_OBJ_TYP_LC:
                            Set(32, 320);
                            break;
                        case AAC_OBJ_TYPE.AUD_OBJ_TYP_HEAAC:
                            Set(24, 96);
                            break;
                        case AAC_OBJ_TYPE.AUD_OBJ_TYP_ER_LC:
                            Set(32, 320);
                            break;
                        case AAC_OBJ_TYPE.AUD_OBJ_TYP_PS:
                            Set(14, 56);
                            break;
                        case AAC_OBJ_TYPE.AUD_OBJ_TYP_MP2_LC:
                            Set(32, 320);
                            break;
                        case AAC_OBJ_TYPE.AUD_OBJ_TYP_MP2_SBR:
                            Set(24, 96);
                            break;
                        default:
                            Set(0, 0);
                            break;
                    }
                }
            }
            /// <summary>
            /// Example: a range of 24 to 96 gives "24 - 96", shown inside the bitrate label.
            /// </summary>
            public string GetRangeText()
            {
                return String.Format("{0} - {1}", this.nMin, this.nMax);
            }
            /// <summary>
            /// Both ends are inclusive: for 24–96, both 24 and 96 pass, while 23 and 97 fail.
            /// </summary>
            public bool IsValid(uint nBitrate)
            {
                if (nBitrate < this.nMin || nBitrate > this.nMax)
                    return false;
                else
                    return true;
            }
            /// <summary>
            /// Used as the replacement value when a typed bitrate falls outside the range.
            /// </summary>
            public uint GetMin()
            {
                return nMin;
            }
        }
        private enum EAppletMode
        {
            EDIT_MP3,
            EDIT_AAC
        };
    }
}
