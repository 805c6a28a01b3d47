/*
 * Runs a batch of action requests one at a time and collects their responses. SetRequest parses
 * XML text into requests and passes them to the plugin for display. Run sends each request through
 * the plugin host, then waits on a shared lock until a matching response arrives, the timer period
 * runs out, or the run is cancelled. AddResponse and Cancel change that shared state under the
 * same lock and wake the waiting Run. GetResult turns the responses from the latest Run into XML,
 * so SetRequest must come before Run.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Evvinor.Interface.Framework;

namespace Evvinor.Plugin.BATPlugin
{
    public class BATWorker
    {
        private BATPlugin _plugin;
        private XmlToData _xmlToData = new XmlToData();
        private List<ActionRequest> _requests = new List<ActionRequest>();
        /// <summary>
        /// Keyed by ActionID, so requests that share an ID leave only the last response. Each Run
        /// starts with a new dictionary.
        /// </summary>
        private Dictionary<string, ActionResponse> _responses = new Dictionary<string, ActionResponse>();
        private object _lock = new object();
        /// <summary>
        /// Null between requests, so AddResponse ignores responses that arrive then.
        /// </summary>
        private string _waitingActionId;
        private ActionResponse _response;
        private bool _isBusy;
        private bool _cancelled;
        /// <summary>
        /// Seconds allowed per action. Zero or less means Run waits with no time limit.
        /// </summary>
        private int _timerPeriod;
        private string _errorMsg = string.Empty;

        public BATWorker(BATPlugin plugin)
        {
            _plugin = plugin;
        }

        public bool IsBusy
        {
            get { return _isBusy; }
        }

        public int TimerPeriod
        {
            get { return _timerPeriod; }
            set { _timerPeriod = value; }
        }

        public string ErrorMessage
        {
            get { return _errorMsg; }
        }

        public bool SetRequest(string text)
        {
            List<ActionRequest> requests = _xmlToData.GetRequestInfo(text);
            // On failure the previous requests stay in place and the parser's error message is
            // kept.
            if (requests == null || requests.Count == 0)
            {
                _errorMsg = _xmlToData.ErrorMessage;
                return false;
            }

            _requests = requests;

            _plugin.ClearAllData();
            foreach (ActionRequest request in _requests)
            {
                _plugin.AddRequestData(request);
            }
            return true;
        }

        public bool Run()
        {
            lock (_lock)
            {
                _isBusy = true;
                _cancelled = false;
            }
            _errorMsg = string.Empty;
            _responses = new Dictionary<string, ActionResponse>();

            try
            {
                _plugin.ChangeTab(BATTabType.Report);

                foreach (ActionRequest request in _requests)
                {
                    _plugin.UpdateProgress(BATTestStatus.Testing);

                    lock (_lock)
                    {
                        _waitingActionId = request.ActionID;
                        // Clearing the slot before sending keeps a late response from the previous
                        // action from being taken.
                        _response = null;
                    }

                    Stopwatch watch = Stopwatch.StartNew();
                    // A reply can arrive before Run takes the lock again. It is still recorded
                    // because _waitingActionId is already set, and the loop below then ends
                    // without waiting.
                    _plugin.PluginHost.SendPluginMessage(_plugin, request);

                    ActionResponse response;
                    bool cancelled;
                    lock (_lock)
                    {
                        // The conditions are checked again after each wake, since Wait also
                        // returns on a timeout.
                        while (_response == null && !_cancelled)
                        {
                            if (_timerPeriod <= 0)
                            {
                                Monitor.Wait(_lock);
                                continue;
                            }

                            // The deadline counts from the send. With a period of 5 and 1200 ms
                            // elapsed, Run waits at most 3800 ms more.
                            long remaining = _timerPeriod * 1000L - watch.ElapsedMilliseconds;
                            if (remaining <= 0)
                            {
                                break;
                            }
                            Monitor.Wait(_lock, (int)remaining);
                        }

                        cancelled = _cancelled;
                        response = _response;
                        if (response == null)
                        {
                            // If a cancel and a timeout happen together, the response is marked as
                            // cancelled.
                            response = new ActionResponse(request.ActionID, cancelled ? BATErrorCode.USER_CANCELED : BATErrorCode.ACTION_TIMEOUT);
                        }
                        _waitingActionId = null;
                    }

                    response.ElapsedTime = watch.Elapsed.ToString();
                    _responses[request.ActionID] = response;
                    _plugin.AddResponseData(response);

                    // The cancelled action is recorded before returning, and later requests are
                    // never sent.
                    if (cancelled)
                    {
                        _errorMsg = "Testing is cancelled by user.";
                        return false;
                    }
                }
                return true;
            }
            finally
            {
                _isBusy = false;
            }
        }

        public void AddResponse(ActionResponse response)
        {
            lock (_lock)
            {
                // Only the first response whose ID matches the pending action is taken. Other
                // responses are dropped.
                if (_waitingActionId != null && _response == null && response.ActionID == _waitingActionId)
                {
                    _response = response;
                    Monitor.PulseAll(_lock);
                }
            }
        }

        public void Cancel()
        {
            lock (_lock)
            {
                _cancelled = true;
                // PulseAll also wakes a Run that is waiting without a time limit.
                Monitor.PulseAll(_lock);
            }
        }

        public MemoryStream GetResult()
        {
            DataToXml dataToXml = new DataToXml();
            dataToXml.EvvinorVersion = _plugin.PluginHost.EvvinorVersion;
            dataToXml.ModelName = _plugin.PluginHost.ModelName;
            dataToXml.Responses = _responses;
            return dataToXml.ConvertResponseInfoToXml();
        }
    }
}
