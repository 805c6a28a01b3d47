/*
 * Shows the state of a test run in a WPF control: a text log, a timeout label, a start/stop
 * button, a list of requests, a list of responses, and a parameter panel for each list's selected
 * row. The public methods can be called from any thread. Each one takes _lock and hands the
 * visible change to a private ...Proc method on the UI thread through Dispatcher.Invoke, which
 * blocks the caller until that method has run. UpdateProgress walks the request rows in order
 * using _progressIndex, which only ClearAllData resets, so a new batch of requests lines up with
 * row 0 only after a clear. The two lookup tables built in the constructor are passed to every
 * RequestItem so it can turn destination and action values into text.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Interop;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using Evvinor.Interface.Framework;

namespace Evvinor.Plugin.BATPlugin
{
    /// <summary>
    /// BATView.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class BATView : UserControl
    {
        #region Data

        /// <summary>
        /// Height added to the parameter grid for each parameter row beyond the first; see
        /// SetParamHeight.
        /// </summary>
        private const double _rowHeight = 20.0;

        /// <summary>
        /// Serialises the public methods so that calls from different threads reach the UI thread
        /// one at a time, and so that only one caller at a time reads and advances _progressIndex.
        /// </summary>
        private object _lock = new object();

        /// <summary>
        /// Button caption while not toggled, captured from the XAML in the constructor so
        /// ToggleButtonProc can put it back after showing _toggledText.
        /// </summary>
        private string _normalText;

        private string _toggledText = "Stop Test";

        /// <summary>
        /// Grid height taken from the XAML; it is the height used when there are zero parameter
        /// rows or one.
        /// </summary>
        private double _paramHeight;

        /// <summary>
        /// Bound to lvRequest in the constructor, so adding, removing or reinserting items here is
        /// what the list view shows.
        /// </summary>
        private ObservableCollection<RequestItem> _reqItems = new ObservableCollection<RequestItem>();

        private ObservableCollection<ResponseItem> _rspItems = new ObservableCollection<ResponseItem>();

        /// <summary>
        /// Lookup tables from enum values to display text, handed to each RequestItem. Action
        /// labels name only the verb, so the same text such as "Import" appears under several
        /// destinations.
        /// </summary>
        private Dictionary<BATDestination, string> _dicDestination = new Dictionary<BATDestination, string>();

        private Dictionary<BATAction, string> _dicAction = new Dictionary<BATAction, string>();

        /// <summary>
        /// Row that the next UpdateProgress call marks. It moves past a row only once that row ends
        /// in Success, Failure or Cancelled.
        /// </summary>
        private int _progressIndex = 0;

        #endregion

        #region Constructor

        public BATView()
        {
            InitializeComponent();

            // Evaluates to null if the XAML content is not a plain string.
            _normalText = btnStartTest.Content as string;
            // Read here, before any selection handler has changed it, so it holds the base height
            // that SetParamHeight grows from.
            _paramHeight = gridParam.Height;
            
            // Binding the lists once here means every later change only needs to touch the
            // collections.
            lvRequest.ItemsSource = _reqItems;
            lvResponse.ItemsSource = _rspItems;

            // Dictionary.Add throws on a repeated key, so each enum value may appear only once in
            // each table.
            _dicDestination.Add(BATDestination.INVALID, "(No Destination)");
            _dicDestination.Add(BATDestination.HOST_MUSIC, "PC/Music");
            _dicDestination.Add(BATDestination.HOST_PHOTO, "PC/Photo");
            _dicDestination.Add(BATDestination.HOST_VIDEO, "PC/Video");
            _dicDestination.Add(BATDestination.HOST_EBOOK, "PC/Ebook");
            _dicDestination.Add(BATDestination.DEVICE_MAIN, "Device/Main");
            _dicDestination.Add(BATDestination.TRANSFER, "Transfer");
            _dicDestination.Add(BATDestination.SYNC, "Sync");
            _dicDestination.Add(BATDestination.DEVICE_MUSIC, "Device/Music");
            _dicDestination.Add(BATDestination.DEVICE_PHOTO, "Device/Photo");
            _dicDestination.Add(BATDestination.DEVICE_VIDEO, "Device/Video");
            _dicDestination.Add(BATDestination.DEVICE_EBOOK, "Device/Ebook");
            _dicDestination.Add(BATDestination.DEVICE_CONTACTS, "Device/Contacts");
            _dicDestination.Add(BATDestination.DEVICE_BACKUP, "Device/Backup");
            _dicDestination.Add(BATDestination.HOST_MULTIMEDIA, "PC/Multimedia");
            _dicDestination.Add(BATDestination.DEVICE_MULTIMEDIA, "Device/Multimedia");
            _dicDestination.Add(BATDestination.COMMON, "Common");
            
            _dicAction.Add(BATAction.INVALID, "(No Action)");
            _dicAction.Add(BATAction.HOST_MUSIC_IMPORT, "Import");
            _dicAction.Add(BATAction.HOST_MUSIC_DELETE, "Delete");
            _dicAction.Add(BATAction.HOST_MUSIC_DELETEALL, "DeleteAll");
            _dicAction.Add(BATAction.HOST_MUSIC_ADDLIST, "AddList");
            _dicAction.Add(BATAction.HOST_MUSIC_DELETELIST, "DeleteList");
            _dicAction.Add(BATAction.HOST_MUSIC_DELETEALLLIST, "DeleteAllList");
            _dicAction.Add(BATAction.HOST_MUSIC_ADDTOLIST, "AddToList");
            _dicAction.Add(BATAction.HOST_MUSIC_ADDALLTOLIST, "AddAllToList");
            _dicAction.Add(BATAction.HOST_MUSIC_TRANSFERTODEVICE, "TransferToDevice");
            _dicAction.Add(BATAction.HOST_MUSIC_PLAY, "Play");
            _dicAction.Add(BATAction.HOST_MUSIC_STOP, "Stop");
            _dicAction.Add(BATAction.HOST_MUSIC_SHOWOVERLAP, "ShowOverlap");
            _dicAction.Add(BATAction.HOST_MUSIC_SHOWALL, "ShowAll");
            _dicAction.Add(BATAction.HOST_PHOTO_IMPORT, "Import");
            _dicAction.Add(BATAction.HOST_PHOTO_DELETE, "Delete");
            _dicAction.Add(BATAction.HOST_PHOTO_DELETEALL, "DeleteAll");
            _dicAction.Add(BATAction.HOST_PHOTO_ADDLIST, "AddList");
            _dicAction.Add(BATAction.HOST_PHOTO_DELETELIST, "DeleteList");
            _dicAction.Add(BATAction.HOST_PHOTO_DELETEALLLIST, "DeleteAllList");
            _dicAction.Add(BATAction.HOST_PHOTO_ADDTOLIST, "AddToList");
            _dicAction.Add(BATAction.HOST_PHOTO_ADDALLTOLIST, "AddAllToList");
            _dicAction.Add(BATAction.HOST_PHOTO_TRANSFERTODEVICE, "TransferToDevice");
            _dicAction.Add(BATAction.HOST_PHOTO_OPEN, "Open");
            _dicAction.Add(BATAction.HOST_PHOTO_CLOSE, "Close");
            _dicAction.Add(BATAction.HOST_PHOTO_SHOWOVERLAP, "ShowOverlap");
            _dicAction.Add(BATAction.HOST_PHOTO_SHOWALL, "ShowAll");
            _dicAction.Add(BATAction.HOST_VIDEO_IMPORT, "Import");
            _dicAction.Add(BATAction.HOST_VIDEO_DELETE, "Delete");
            _dicAction.Add(BATAction.HOST_VIDEO_DELETEALL, "DeleteAll");
            _dicAction.Add(BATAction.HOST_VIDEO_ADDLIST, "AddList");
            _dicAction.Add(BATAction.HOST_VIDEO_DELETELIST, "DeleteList");
            _dicAction.Add(BATAction.HOST_VIDEO_DELETEALLLIST, "DeleteAllList");
            _dicAction.Add(BATAction.HOST_VIDEO_ADDTOLIST, "AddToList");
            _dicAction.Add(BATAction.HOST_VIDEO_ADDALLTOLIST, "AddAllToList");
            _dicAction.Add(BATAction.HOST_VIDEO_TRANSFERTODEVICE, "TransferToDevice");
            _dicAction.Add(BATAction.HOST_VIDEO_PLAY, "Play");
            _dicAction.Add(BATAction.HOST_VIDEO_STOP, "Stop");
            _dicAction.Add(BATAction.HOST_VIDEO_CONVERT, "Convert");
            _dicAction.Add(BATAction.HOST_VIDEO_SHOWOVERLAP, "ShowOverlap");
            _dicAction.Add(BATAction.HOST_VIDEO_SHOWALL, "ShowAll");
            _dicAction.Add(BATAction.HOST_EBOOK_IMPORT, "Import");
            _dicAction.Add(BATAction.HOST_EBOOK_DELETE, "Delete");
            _dicAction.Add(BATAction.HOST_EBOOK_DELETEALL, "DeleteAll");
            _dicAction.Add(BATAction.HOST_EBOOK_TRANSFERTODEVICE, "TransferToDevice");
            _dicAction.Add(BATAction.HOST_EBOOK_ADDCOVER, "AddCover");
            _dicAction.Add(BATAction.HOST_EBOOK_REMOVECOVER, "RemoveCover");
            _dicAction.Add(BATAction.DEVICE_MAIN_GETMEMINFO, "GetMemInfo");
            _dicAction.Add(BATAction.DEVICE_MAIN_DISCONNECT, "Disconnect");
            _dicAction.Add(BATAction.TRANSFER_LIST, "List");
            _dicAction.Add(BATAction.TRANSFER_TRANSFERTODEVICE, "TransferToDevice");
            _dicAction.Add(BATAction.TRANSFER_TRANSFERTOPC, "TransferToPC");
            _dicAction.Add(BATAction.TRANSFER_DELETE, "Delete");
            _dicAction.Add(BATAction.TRANSFER_ADD, "Add");
            _dicAction.Add(BATAction.SYNC_SETOPTION, "SetOption");
            _dicAction.Add(BATAction.SYNC_START, "Start");
            _dicAction.Add(BATAction.DEVICE_MUSIC_LIST, "List");
            _dicAction.Add(BATAction.DEVICE_MUSIC_IMPORT, "Import");
            _dicAction.Add(BATAction.DEVICE_MUSIC_DELETE, "Delete");
            _dicAction.Add(BATAction.DEVICE_MUSIC_DELETEALL, "DeleteAll");
            _dicAction.Add(BATAction.DEVICE_MUSIC_ADDLIST, "AddList");
            _dicAction.Add(BATAction.DEVICE_MUSIC_DELETELIST, "DeleteList");
            _dicAction.Add(BATAction.DEVICE_MUSIC_DELETEALLLIST, "DeleteAllList");
            _dicAction.Add(BATAction.DEVICE_MUSIC_ADDTOLIST, "AddToList");
            _dicAction.Add(BATAction.DEVICE_MUSIC_ADDALLTOLIST, "AddAllToList");
            _dicAction.Add(BATAction.DEVICE_MUSIC_TRANSFERTOPC, "TransferToPC");
            _dicAction.Add(BATAction.DEVICE_MUSIC_PLAY, "Play");
            _dicAction.Add(BATAction.DEVICE_MUSIC_STOP, "Stop");
            _dicAction.Add(BATAction.DEVICE_MUSIC_TRANSFERALLTOPC, "TransferAllToPC");
            _dicAction.Add(BATAction.DEVICE_PHOTO_LIST, "List");
            _dicAction.Add(BATAction.DEVICE_PHOTO_IMPORT, "Import");
            _dicAction.Add(BATAction.DEVICE_PHOTO_DELETE, "Delete");
            _dicAction.Add(BATAction.DEVICE_PHOTO_DELETEALL, "DeleteAll");
            _dicAction.Add(BATAction.DEVICE_PHOTO_TRANSFERTOPC, "TransferToPC");
            _dicAction.Add(BATAction.DEVICE_PHOTO_OPEN, "Open");
            _dicAction.Add(BATAction.DEVICE_PHOTO_CLOSE, "Close");
            _dicAction.Add(BATAction.DEVICE_PHOTO_TRANSFERALLTOPC, "TransferAllToPC");
            _dicAction.Add(BATAction.DEVICE_VIDEO_LIST, "List");
            _dicAction.Add(BATAction.DEVICE_VIDEO_IMPORT, "Import");
            _dicAction.Add(BATAction.DEVICE_VIDEO_DELETE, "Delete");
            _dicAction.Add(BATAction.DEVICE_VIDEO_DELETEALL, "DeleteAll");
            _dicAction.Add(BATAction.DEVICE_VIDEO_TRANSFERTOPC, "TransferToPC");
            _dicAction.Add(BATAction.DEVICE_VIDEO_PLAY, "Play");
            _dicAction.Add(BATAction.DEVICE_VIDEO_STOP, "Stop");
            _dicAction.Add(BATAction.DEVICE_VIDEO_TRANSFERALLTOPC, "TransferAllToPC");
            _dicAction.Add(BATAction.DEVICE_EBOOK_LIST, "List");
            _dicAction.Add(BATAction.DEVICE_EBOOK_IMPORT, "Import");
            _dicAction.Add(BATAction.DEVICE_EBOOK_DELETE, "Delete");
            _dicAction.Add(BATAction.DEVICE_EBOOK_DELETEALL, "DeleteAll");
            _dicAction.Add(BATAction.DEVICE_EBOOK_TRANSFERTOPC, "TransferToPC");
            _dicAction.Add(BATAction.DEVICE_EBOOK_TRANSFERALLTOPC, "TransferAllToPC");
            _dicAction.Add(BATAction.DEVICE_CONTACTS_LIST, "List");
            _dicAction.Add(BATAction.DEVICE_CONTACTS_IMPORT, "Import");
            _dicAction.Add(BATAction.DEVICE_CONTACTS_DELETEALL, "DeleteAll");
            _dicAction.Add(BATAction.DEVICE_CONTACTS_EXPORTALL, "ExportAll");
            _dicAction.Add(BATAction.DEVICE_CONTACTS_TRANSFERTODEVICE, "TransferToDevice");
            _dicAction.Add(BATAction.DEVICE_BACKUP_BACKUP, "Backup");
            _dicAction.Add(BATAction.DEVICE_BACKUP_BACKUPALL, "BackupAll");
            _dicAction.Add(BATAction.DEVICE_BACKUP_RESTORE, "Restore");
            _dicAction.Add(BATAction.DEVICE_BACKUP_RESTOREALL, "RestoreAll");
            _dicAction.Add(BATAction.HOST_MULTIMEDIA_IMPORT, "Import");
            _dicAction.Add(BATAction.DEVICE_MULTIMEDIA_IMPORT, "Import");
            _dicAction.Add(BATAction.COMMON_PRESSKEY, "PressKey");
        }

        #endregion

        #region Methods

        private void AppendTextProc(string text)
        {
            tbxLog.AppendText(text);
        }

        private void ClearTextProc()
        {
            tbxLog.Clear();
        }

        private void UpdateTimeoutValueProc(string valueText)
        { 
            lblTimeout.Content = valueText;
        }

        private void ToggleButtonProc(bool toggled)
        { 
            // While toggled, the option group is disabled as well, so options cannot be edited
            // until ToggleButton(false) restores the caption.
            btnStartTest.Content = toggled ? _toggledText : _normalText;

            gbxOption.IsEnabled = !toggled;
        }

        private void AddRequestDataProc(RequestItem req)
        {
            _reqItems.Add(req);
        }

        private void AddResponseDataProc(ResponseItem rsp)
        {
            // The collection now has at least one item, so Count - 1 below is a valid index.
            _rspItems.Add(rsp);

            // to focus last item
            lvResponse.ScrollIntoView(lvResponse.Items[lvResponse.Items.Count - 1]);
        }

        private void ClearAllDataProc()
        {
            _reqItems.Clear();
            _rspItems.Clear();
        }

        private void ChangeTabProc(int index)
        {
            tcStatus.SelectedIndex = index;
        }
        
        private void UpdateProgressProc(int idx)
        {
            // Removing the item and inserting it again at the same index raises collection change
            // events. The list view then rebuilds the row and shows the Progress value that
            // UpdateProgress has just set.
            RequestItem ri = _reqItems[idx];
            _reqItems.RemoveAt(idx);
            _reqItems.Insert(idx, ri);   // this is for updating progress

            // Keeps the row being marked visible as progress moves down the list.
            lvRequest.ScrollIntoView(lvRequest.Items[idx]);
        }        

        #endregion

        #region Implementation of IBATView

        public void AppendText(string text)
        {
            lock (_lock)
            {
                // The added CRLF puts each call on its own line in the log.
                this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action<string>(AppendTextProc), text + "\r\n");
            }
        }

        public void ClearText()
        {
            lock (_lock)
            {
                this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(ClearTextProc));
            }
        }

        public void UpdateTimeoutValue(int value)
        { 
            lock (_lock)
            {
                // 0 shows "(No Timeout)" and 1 uses the singular. Any other value is printed with
                // "seconds"; for example, 30 gives "30 seconds".
                switch (value)
                {
                    case 0:
                        this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action<string>(UpdateTimeoutValueProc), "(No Timeout)");

                        break;
                    case 1:
                        this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action<string>(UpdateTimeoutValueProc), "1 second");

                        break;
                    default:
                        this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action<string>(UpdateTimeoutValueProc), value.ToString() + " seconds");

                        break;
                }
            }
        }

        public void ToggleButton(bool toggled)
        { 
            lock (_lock)
            {
                this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action<bool>(ToggleButtonProc), toggled);
            }
        }

        public void AddRequestData(ActionRequest request)
        {
            lock (_lock)
            {
                // The RequestItem is built on the calling thread with both lookup tables, and only
                // adding it to the bound collection happens on the UI thread.
                this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action<RequestItem>(AddRequestDataProc), new RequestItem(request, _dicDestination, _dicAction));
            }
        }
        
        public void AddResponseData(ActionResponse response)
        { 
            lock (_lock)
            {
                // AddResponseDataProc also scrolls to this new response, so the latest one stays
                // in view.
                this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action<ResponseItem>(AddResponseDataProc), new ResponseItem(response));
            }
        }

        public void ClearAllData()
        {
            lock (_lock)
            {
                // Reset inside the same lock as UpdateProgress, so the next progress update starts
                // at row 0 of the emptied list.
                _progressIndex = 0;

                this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(ClearAllDataProc));
            }
        }

        public void ChangeTab(BATTabType tabType)
        {
            lock (_lock)
            {
                // Message selects the first tab and Report the second. Any other value leaves the
                // selected tab unchanged.
                switch (tabType)
                { 
                    case BATTabType.Message:
                        this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action<int>(ChangeTabProc), 0);

                        break;
                    case BATTabType.Report:
                        this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action<int>(ChangeTabProc), 1);

                        break;
                }
            }
        }

        public void UpdateProgress(BATTestStatus status)
        {
            lock (_lock)
            {
                // Does nothing when no requests have been added, or once every row has been marked
                // with a final status.
                if (_reqItems.Count > _progressIndex)
                {
                    // The row index is captured before the switch can advance _progressIndex, so
                    // the refresh below targets the row that was just marked.
                    int idx = _progressIndex;
                    // For example, with two requests: Testing marks row 0 and keeps the index at
                    // 0, Success marks row 0 again and moves the index to 1, and the next Testing
                    // marks row 1.
                    switch (status)
                    {
                        case BATTestStatus.Success:
                            _reqItems[idx].Progress = "Success";

                            _progressIndex++;

                            break;
                        case BATTestStatus.Failure:
                            _reqItems[idx].Progress = "Failure";

                            _progressIndex++;

                            break;
                        case BATTestStatus.Testing:
                            _reqItems[idx].Progress = "Testing";

                            break;
                        case BATTestStatus.Cancelled:
                            _reqItems[idx].Progress = "Cancelled";

                            _progressIndex++;

                            break;
                        // None and any unlisted status blank the text without advancing, so the
                        // same row is marked again next time.
                        case BATTestStatus.None:
                        default:
                            _reqItems[idx].Progress = string.Empty;

                            break;
                    }

                    // The Progress text is set above; this call makes the list view show it by
                    // reinserting the row on the UI thread.
                    this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action<int>(UpdateProgressProc), idx);
                }
            }
        }

        #endregion

        #region Inner Events

        private void lvRequest_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ListView lv = sender as ListView;
            if (lv != null)
            { 
                RequestItem item = lv.SelectedItem as RequestItem;

                // Setting null when there is no selection or no parameters empties the panel, so
                // its Items.Count drops to 0 and SetParamHeight can shrink the grid again.
                lvRequestParam.ItemsSource = (item != null && item.Params.Count > 0) ? item.Params : null;

                // The height is worked out from both parameter lists, so the grid fits whichever
                // selection has more rows.
                SetParamHeight();
            }
        }

        private void lvResponse_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ListView lv = sender as ListView;
            if (lv != null)
            { 
                ResponseItem item = lv.SelectedItem as ResponseItem;

                // This mirrors the request handler, so either list's selection can change the
                // shared grid height.
                lvResponseParam.ItemsSource = (item != null && item.Params.Count > 0 ) ? item.Params : null;

                SetParamHeight();
            }
        }

        #endregion

        private void SetParamHeight()
        { 
            // Uses the larger count because both parameter lists share the one grid.
            int max = Math.Max(lvRequestParam.Items.Count, lvResponseParam.Items.Count);

            // With a base height of 60 and three parameters this gives 60 + 2 * 20 = 100. With
            // zero parameters or one, the grid returns to the base height.
            gridParam.Height = max > 0 ? _paramHeight + (max - 1) * _rowHeight : _paramHeight;
        }
    }
}
