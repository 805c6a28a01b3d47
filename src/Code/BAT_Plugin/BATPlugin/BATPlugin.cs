/*
 * Hosts the BAT test feature inside the plug-in host, with one view, one view model and one
 * worker. The constructor takes the logger and service availability from the host. The first
 * LoadPlugin builds the view, binds a BATVM to it and creates a BATWorker. After that,
 * ActionResponse messages from the host go to the worker. Every UI helper forwards to the view
 * only when MainView is a BATView and otherwise does nothing.
 */
using System.Windows;
using System.Windows.Controls;
using Evvinor.Interface.Framework;
using Evvinor.Interface.Util;
using Evvinor.UI.Dialogs;

namespace Evvinor.Plugin.BATPlugin
{
    public class BATPlugin : PluginBase
    {
        /// <summary>
        /// Shared by all instances and reassigned by each constructor; the static Log overloads
        /// dereference it, so a plug-in must be constructed before anything logs.
        /// </summary>
        public static ILogger Logger = null;
        
        protected BATVM _vm;
        protected BATWorker _worker;
        /// <summary>
        /// Static, so it holds the hash-code string of whichever instance loaded most recently;
        /// UnloadPlugin resets it to empty.
        /// </summary>
        protected static string _currentPluginHash;

        public BATPlugin(IPluginHost pluginHost)
            : base(pluginHost)
        {
            base.PluginHost = pluginHost;
            base.PluginName = "BAT Plug-in";
            // Read once from the host's BAT-mode flag at construction, so a later change in the
            // host is not reflected here.
            base.IsServiceAvailable = base.PluginHost.IsEvvinorBATMode;
            Logger = pluginHost.EvvinorLogger;
        }

        public override void LoadPlugin()
        {
            Log("LoadPlugIn");

            _currentPluginHash = this.GetHashCode().ToString();

            // Only a load with no view yet builds anything; a later load with MainView still set
            // keeps the existing view, view model and worker.
            if (null == base.MainView) // first create
            {
                BATView view = new BATView();
                if (null == _vm)
                {
                    // The BATVM constructor also creates the SocketServer, so that server exists
                    // before the worker does.
                    _vm = new BATVM(this);
                }
                view.DataContext = _vm;

                base.MainView = view;
                
                _worker = new BATWorker(this);
            }
            
            base.LoadPlugin();
        }

        public override void UnloadPlugin()
        {
            _currentPluginHash = string.Empty;
            base.UnloadPlugin();
        }

        public BATWorker Worker
        {
            get
            {
                return _worker;
            }
        }

        public override bool OnReceivePluginMessage(object param)
        {
            // ActionResponse messages are reported as handled (true) even while no worker exists,
            // in which case they are dropped; every other message falls through to the base class.
            if (param is ActionResponse)
            {
                if (_worker != null)
                {
                    _worker.AddResponse(param as ActionResponse);
                }
                return true;
            }

            return base.OnReceivePluginMessage(param);
        }

        public void AppendText(string text)
        {
            BATView view = this.MainView as BATView;
            if (view != null)
            {
                view.AppendText(text);
            }
        }

        public void ClearText()
        {
            BATView view = this.MainView as BATView;
            if (view != null)
            {
                view.ClearText();
            }
        }

        public void ToggleButton(bool toggled)
        {
            BATView view = this.MainView as BATView;
            if (view != null)
            {
                view.ToggleButton(toggled);
            }
        }

        /// <summary>
        /// Returns 0 while no worker exists; each read also pushes the worker's period into the
        /// view, so reading has a UI side effect.
        /// </summary>
        public int Timeout
        {
            get
            {
                if (_worker == null)
                {
                    return 0;
                }
                BATView view = this.MainView as BATView;
                if (view != null)
                {
                    view.UpdateTimeoutValue(_worker.TimerPeriod);
                }
                return _worker.TimerPeriod;
            }
            set
            {
                // Values set before the worker exists are discarded.
                if (_worker != null)
                {
                    _worker.TimerPeriod = value;
                    BATView view = this.MainView as BATView;
                    if (view != null)
                    {
                        view.UpdateTimeoutValue(value);
                    }
                }
            }
        }

        public void AddRequestData(ActionRequest request)
        {
            BATView view = this.MainView as BATView;
            if (view != null)
            {
                view.AddRequestData(request);
            }
        }

        public void AddResponseData(ActionResponse response)
        {
            // Maps the response code to a status before adding the row: NORMAL_COMPLETED gives
            // Success, USER_CANCELED gives Cancelled, and any other code gives Failure.
            switch (response.Parameter.ErrorCode)
            {
                case BATErrorCode.NORMAL_COMPLETED:
                    UpdateProgress(BATTestStatus.Success);
                    break;
                case BATErrorCode.USER_CANCELED:
                    UpdateProgress(BATTestStatus.Cancelled);
                    break;
                default:
                    UpdateProgress(BATTestStatus.Failure);
                    break;
            }

            BATView view = this.MainView as BATView;
            if (view != null)
            {
                view.AddResponseData(response);
            }
        }

        public void ClearAllData()
        {
            BATView view = this.MainView as BATView;
            if (view != null)
            {
                view.ClearAllData();
            }
        }

        public void ChangeTab(BATTabType tabType)
        {
            BATView view = this.MainView as BATView;
            if (view != null)
            {
                view.ChangeTab(tabType);
            }
        }

        public void UpdateProgress(BATTestStatus status)
        {
            BATView view = this.MainView as BATView;
            if (view != null)
            {
                view.UpdateProgress(status);
            }
        }

        static public void Log(string msg, int callStackDepth)
        {
            BATPlugin.Logger.Log(msg, callStackDepth);
        }

        /// <summary>
        /// Passes a fixed depth of 3 to the logger.
        /// </summary>
        static public void Log(string msg)
        {
            BATPlugin.Logger.Log(msg, 3);
        }
    }
}
