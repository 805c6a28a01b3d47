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

        private const double _rowHeight = 20.0;

        private object _lock = new object();

        private string _normalText;

        private string _toggledText = "Stop Test";

        private double _paramHeight;

        private ObservableCollection<RequestItem> _reqItems = new ObservableCollection<RequestItem>();

        private ObservableCollection<ResponseItem> _rspItems = new ObservableCollection<ResponseItem>();

        private Dictionary<BATDestination, string> _dicDestination = new Dictionary<BATDestination, string>();

        private Dictionary<BATAction, string> _dicAction = new Dictionary<BATAction, string>();

        private int _progressIndex = 0;

        #endregion

        #region Constructor

        public BATView()
        {
            InitializeComponent();

            _normalText = btnStartTest.Content as string;
            _paramHeight = gridParam.Height;
            
            lvRequest.ItemsSource = _reqItems;
            lvResponse.ItemsSource = _rspItems;

            _dicDestination.Add(BATDestination.Unknown, "(No Destination)");
            _dicDestination.Add(BATDestination.PCMusic, "PC/Music");
            _dicDestination.Add(BATDestination.PCPhoto, "PC/Photo");
            _dicDestination.Add(BATDestination.PCVideo, "PC/Video");
            _dicDestination.Add(BATDestination.PCEBook, "PC/Ebook");
            _dicDestination.Add(BATDestination.Device, "Device/Main");
            _dicDestination.Add(BATDestination.Transfer, "Transfer");
            _dicDestination.Add(BATDestination.Sync, "Sync");
            _dicDestination.Add(BATDestination.DeviceMusic, "Device/Music");
            _dicDestination.Add(BATDestination.DevicePhoto, "Device/Photo");
            _dicDestination.Add(BATDestination.DeviceVideo, "Device/Video");
            _dicDestination.Add(BATDestination.DeviceEBook, "Device/Ebook");
            _dicDestination.Add(BATDestination.DeviceContacts, "Device/Contacts");
            _dicDestination.Add(BATDestination.DeviceBackup, "Device/Backup");
            _dicDestination.Add(BATDestination.PCMultimedia, "PC/Multimedia");
            _dicDestination.Add(BATDestination.DeviceMultimedia, "Device/Multimedia");
            
            _dicAction.Add(BATAction.Unknown, "(No Action)");
            _dicAction.Add(BATAction.PCMusicImport, "Import");
            _dicAction.Add(BATAction.PCMusicDeleteItem, "Delete");
            _dicAction.Add(BATAction.PCMusicDeleteAll, "DeleteAll");
            _dicAction.Add(BATAction.PCMusicAddList, "AddList");
            _dicAction.Add(BATAction.PCMusicDeleteList, "DeleteList");
            _dicAction.Add(BATAction.PCMusicDeleteAllList, "DeleteAllList");
            _dicAction.Add(BATAction.PCMusicAddToList, "AddToList");
            _dicAction.Add(BATAction.PCMusicAddAllToList, "AddAllToList");
            _dicAction.Add(BATAction.PCMusicTransferToDevice, "TransferToDevice");
            _dicAction.Add(BATAction.PCMusicPlay, "Play");
            _dicAction.Add(BATAction.PCMusicStop, "Stop");
            _dicAction.Add(BATAction.PCMusicShowOverlap, "ShowOverlap");
            _dicAction.Add(BATAction.PCMusicShowAll, "ShowAll");
            _dicAction.Add(BATAction.PCPhotoImport, "Import");
            _dicAction.Add(BATAction.PCPhotoDeleteItem, "Delete");
            _dicAction.Add(BATAction.PCPhotoDeleteAll, "DeleteAll");
            _dicAction.Add(BATAction.PCPhotoAddList, "AddList");
            _dicAction.Add(BATAction.PCPhotoDeleteList, "DeleteList");
            _dicAction.Add(BATAction.PCPhotoDeleteAllList, "DeleteAllList");
            _dicAction.Add(BATAction.PCPhotoAddToList, "AddToList");
            _dicAction.Add(BATAction.PCPhotoAddAllToList, "AddAllToList");
            _dicAction.Add(BATAction.PCPhotoTransferToDevice, "TransferToDevice");
            _dicAction.Add(BATAction.PCPhotoOpen, "Open");
            _dicAction.Add(BATAction.PCPhotoClose, "Close");
            _dicAction.Add(BATAction.PCPhotoShowOverlap, "ShowOverlap");
            _dicAction.Add(BATAction.PCPhotoShowAll, "ShowAll");
            _dicAction.Add(BATAction.PCVideoImport, "Import");
            _dicAction.Add(BATAction.PCVideoDeleteItem, "Delete");
            _dicAction.Add(BATAction.PCVideoDeleteAll, "DeleteAll");
            _dicAction.Add(BATAction.PCVideoAddList, "AddList");
            _dicAction.Add(BATAction.PCVideoDeleteList, "DeleteList");
            _dicAction.Add(BATAction.PCVideoDeleteAllList, "DeleteAllList");
            _dicAction.Add(BATAction.PCVideoAddToList, "AddToList");
            _dicAction.Add(BATAction.PCVideoAddAllToList, "AddAllToList");
            _dicAction.Add(BATAction.PCVideoTransferToDevice, "TransferToDevice");
            _dicAction.Add(BATAction.PCVideoPlay, "Play");
            _dicAction.Add(BATAction.PCVideoStop, "Stop");
            _dicAction.Add(BATAction.PCVideoConvert, "Convert");
            _dicAction.Add(BATAction.PCVideoShowOverlap, "ShowOverlap");
            _dicAction.Add(BATAction.PCVideoShowAll, "ShowAll");
            _dicAction.Add(BATAction.PCEBookImport, "Import");
            _dicAction.Add(BATAction.PCEBookDeleteItem, "Delete");
            _dicAction.Add(BATAction.PCEBookDeleteAll, "DeleteAll");
            _dicAction.Add(BATAction.PCEBookTransferToDevice, "TransferToDevice");
            _dicAction.Add(BATAction.PCEBookAddCover, "AddCover");
            _dicAction.Add(BATAction.PCEBookRemoveCover, "RemoveCover");
            _dicAction.Add(BATAction.DeviceGetMemInfo, "GetMemInfo");
            _dicAction.Add(BATAction.DeviceDisconnect, "Disconnect");
            _dicAction.Add(BATAction.TransferStart, "List");
            _dicAction.Add(BATAction.TransferToDevice, "TransferToDevice");
            _dicAction.Add(BATAction.TransferToPC, "TransferToPC");
            _dicAction.Add(BATAction.TransferDelete, "Delete");
            _dicAction.Add(BATAction.TransferAdd, "Add");
            _dicAction.Add(BATAction.SyncStart, "SetOption");
            _dicAction.Add(BATAction.SyncStartSync, "Start");
            _dicAction.Add(BATAction.DeviceMusicGetList, "List");
            _dicAction.Add(BATAction.DeviceMusicImport, "Import");
            _dicAction.Add(BATAction.DeviceMusicDeleteItem, "Delete");
            _dicAction.Add(BATAction.DeviceMusicDeleteAll, "DeleteAll");
            _dicAction.Add(BATAction.DeviceMusicAddList, "AddList");
            _dicAction.Add(BATAction.DeviceMusicDeleteList, "DeleteList");
            _dicAction.Add(BATAction.DeviceMusicDeleteAllList, "DeleteAllList");
            _dicAction.Add(BATAction.DeviceMusicAddToList, "AddToList");
            _dicAction.Add(BATAction.DeviceMusicAddAllToList, "AddAllToList");
            _dicAction.Add(BATAction.DeviceMusicTransferToPC, "TransferToPC");
            _dicAction.Add(BATAction.DeviceMusicPlay, "Play");
            _dicAction.Add(BATAction.DeviceMusicStop, "Stop");
            _dicAction.Add(BATAction.DeviceMusicTransferAllToPC, "TransferAllToPC");
            _dicAction.Add(BATAction.DevicePhotoGetList, "List");
            _dicAction.Add(BATAction.DevicePhotoImport, "Import");
            _dicAction.Add(BATAction.DevicePhotoDeleteItem, "Delete");
            _dicAction.Add(BATAction.DevicePhotoDeleteAll, "DeleteAll");
            _dicAction.Add(BATAction.DevicePhotoTransferToPC, "TransferToPC");
            _dicAction.Add(BATAction.DevicePhotoOpen, "Open");
            _dicAction.Add(BATAction.DevicePhotoClose, "Close");
            _dicAction.Add(BATAction.DevicePhotoTransferAllToPC, "TransferAllToPC");
            _dicAction.Add(BATAction.DeviceVideoGetList, "List");
            _dicAction.Add(BATAction.DeviceVideoImport, "Import");
            _dicAction.Add(BATAction.DeviceVideoDeleteItem, "Delete");
            _dicAction.Add(BATAction.DeviceVideoDeleteAll, "DeleteAll");
            _dicAction.Add(BATAction.DeviceVideoTransferToPC, "TransferToPC");
            _dicAction.Add(BATAction.DeviceVideoPlay, "Play");
            _dicAction.Add(BATAction.DeviceVideoStop, "Stop");
            _dicAction.Add(BATAction.DeviceVideoTransferAllToPC, "TransferAllToPC");
            _dicAction.Add(BATAction.DeviceEBookGetList, "List");
            _dicAction.Add(BATAction.DeviceEBookImport, "Import");
            _dicAction.Add(BATAction.DeviceEBookDeleteItem, "Delete");
            _dicAction.Add(BATAction.DeviceEBookDeleteAll, "DeleteAll");
            _dicAction.Add(BATAction.DeviceEBookTransferToPC, "TransferToPC");
            _dicAction.Add(BATAction.DeviceEBookTransferAllToPC, "TransferAllToPC");
            _dicAction.Add(BATAction.DeviceContactsGetList, "List");
            _dicAction.Add(BATAction.DeviceContactsImport, "Import");
            _dicAction.Add(BATAction.DeviceContactsDeleteAll, "DeleteAll");
            _dicAction.Add(BATAction.DeviceContactsExportAll, "ExportAll");
            _dicAction.Add(BATAction.DeviceContactsTransferToDevice, "TransferToDevice");
            _dicAction.Add(BATAction.DeviceBackupBackup, "Backup");
            _dicAction.Add(BATAction.DeviceBackupBackupAll, "BackupAll");
            _dicAction.Add(BATAction.DeviceBackupRestore, "Restore");
            _dicAction.Add(BATAction.DeviceBackupRestoreAll, "RestoreAll");
            _dicAction.Add(BATAction.PCMultimediaImport, "Import");
            _dicAction.Add(BATAction.DeviceMultimediaImport, "Import");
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
            btnStartTest.Content = toggled ? _toggledText : _normalText;

            gbxOption.IsEnabled = !toggled;
        }

        private void AddRequestDataProc(RequestItem req)
        {
            _reqItems.Add(req);
        }

        private void AddResponseDataProc(ResponseItem rsp)
        {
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
            RequestItem ri = _reqItems[idx];
            _reqItems.RemoveAt(idx);
            _reqItems.Insert(idx, ri);   // this is for updating progress

            lvRequest.ScrollIntoView(lvRequest.Items[idx]);
        }        

        #endregion

        #region Implementation of IBATView

        public void AppendText(string text)
        {
            lock (_lock)
            {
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
                this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action<RequestItem>(AddRequestDataProc), new RequestItem(request, _dicDestination, _dicAction));
            }
        }
        
        public void AddResponseData(ActionResponse response)
        { 
            lock (_lock)
            {
                this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action<ResponseItem>(AddResponseDataProc), new ResponseItem(response));
            }
        }

        public void ClearAllData()
        {
            lock (_lock)
            {
                _progressIndex = 0;

                this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(ClearAllDataProc));
            }
        }

        public void ChangeTab(BATTabType tabType)
        {
            lock (_lock)
            {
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
                if (_reqItems.Count > _progressIndex)
                {
                    int idx = _progressIndex;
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
                        case BATTestStatus.None:
                        default:
                            _reqItems[idx].Progress = string.Empty;

                            break;
                    }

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

                lvRequestParam.ItemsSource = (item != null && item.Params.Count > 0) ? item.Params : null;

                SetParamHeight();
            }
        }

        private void lvResponse_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ListView lv = sender as ListView;
            if (lv != null)
            { 
                ResponseItem item = lv.SelectedItem as ResponseItem;

                lvResponseParam.ItemsSource = (item != null && item.Params.Count > 0 ) ? item.Params : null;

                SetParamHeight();
            }
        }

        #endregion

        private void SetParamHeight()
        { 
            int max = Math.Max(lvRequestParam.Items.Count, lvResponseParam.Items.Count);

            gridParam.Height = max > 0 ? _paramHeight + (max - 1) * _rowHeight : _paramHeight;
        }
    }
}
