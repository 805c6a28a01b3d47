/*
 * View model used as the DataContext of the BAT view. The start command toggles a SocketServer
 * through StartAndStop, but first asks the user to confirm when the server is idle. The clear
 * command empties the view's text through the plug-in. The slider value reads from and writes to
 * the plug-in's Timeout property, which in turn drives the worker's timer period and the view.
 */
using System.Windows.Input;
using Evvinor.MVVM;
using System.Threading;
using System.Windows;
using Evvinor.Interface.Util;
using Evvinor.UI.Dialogs;

namespace Evvinor.Plugin.BATPlugin
{
    public class BATVM : ViewModelBase
    {
        protected BATPlugin _plugin;
        /// <summary>
        /// One server per view model, created with the plug-in as its owner.
        /// </summary>
        protected SocketServer _testServer;
        private RelayCommand _startTestCommand;
        private RelayCommand _clearCommand;
        private double _timeoutSliderValue;

        public BATVM(BATPlugin plugin)
        {
            _plugin = plugin;
            _testServer = new SocketServer(_plugin);
        }

        public ICommand StartTestCommand
        {
            get
            {
                if (_startTestCommand == null)
                {
                    // Created on first access and then reused; both commands can always execute.
                    _startTestCommand = new RelayCommand((execute) => { this.StartTestCommand_Execute(); },
                        (canexecute) => { return true; });
                }
                return _startTestCommand;
            }
        }
        public void StartTestCommand_Execute()
        {
            // ask user
            if (_testServer.Busy == false)
            {
                string warningMsg = "This test can erase all data of Evvinor and connected device.\r\n\r\n" +
                                    "DO NOT PROCEED THE TEST IF YOUR PC AND MOBILE DEVICE HAVE IMPORTANT DATA.\r\n\r\n" +
                                    "Are you sure you are ready to start the test?";
                // The default button is No, so Enter or any answer other than Yes leaves the
                // server untouched.
                if (EvvinorMessageBox.Show(Application.Current.MainWindow, warningMsg, "WARNING", MessageBoxButton.YesNo, MessageBoxImage.Exclamation, MessageBoxResult.No) != MessageBoxResult.Yes)
                {
                    return;
                }
            }

            _testServer.StartAndStop();
        }

        public ICommand ClearCommand
        {
            get
            {
                if (_clearCommand == null)
                {
                    _clearCommand = new RelayCommand((execute) => { this.ClearCommand_Execute(); },
                        (canexecute) => { return true; });
                }
                return _clearCommand;
            }
        }
        public void ClearCommand_Execute()
        {
            _plugin.ClearText();
        }

        public double TimeoutSliderValue
        {
            set
            {
                // Skipping equal values avoids extra writes to the worker and extra change
                // notifications; the int cast truncates, e.g. 12.7 becomes a period of 12.
                if (_timeoutSliderValue != value)
                {
                    _timeoutSliderValue = value;
                    _plugin.Timeout = (int)_timeoutSliderValue;
                    OnPropertyChanged("TimeoutSliderValue");
                }
            }
            get
            {
                // Re-read from the plug-in on every get, so the field follows the worker's period,
                // or 0 when there is no worker. Reading also updates the view's timeout display.
                _timeoutSliderValue = _plugin.Timeout;
                return _timeoutSliderValue;
            }
        }
    }
}
