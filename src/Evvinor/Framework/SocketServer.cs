/*
 * A loopback TCP server that runs on a BackgroundWorker, waits for one client on a fixed port,
 * reads a length-prefixed UTF-8 request, passes it to the plugin's worker to run a test, and
 * writes back a length-prefixed response. Receive starts the listener and blocks on _eventAccept
 * until AcceptTcpClientCallback signals it from one of its exit paths. The callback reports
 * failure through _errorMsg and success through _result, and DoWork turns a false result into an
 * exception. After a successful round the worker restarts itself, so it keeps serving clients one
 * at a time until StartAndStop cancels it.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Windows;

namespace Evvinor.Plugin.BATPlugin
{
    public class SocketServer
    {
        /// <summary>
        /// The listener binds this port on the loopback address in ipAddress, so only local clients
        /// can connect.
        /// </summary>
        private const int ServPort = 7367;

        protected BATPlugin _plugin = null;

        protected BackgroundWorker _bgWorker = null;

        /// <summary>
        /// Written by the callback on a thread-pool thread and read by Receive after WaitOne. The
        /// callback sets it before signalling _eventAccept.
        /// </summary>
        protected bool _result = false;

        /// <summary>
        /// Manual-reset, so it stays signalled until Reset. Each run must reset it first, or
        /// WaitOne in Receive would return at once.
        /// </summary>
        private ManualResetEvent _eventAccept = new ManualResetEvent(false);

        private IPAddress ipAddress = IPAddress.Parse("127.0.0.1");
		
		/// <summary>
		/// Failure text from Receive or the callback. DoWork throws it as an ArgumentException, so
		/// it reaches RunWorkerCompleted as e.Error.Message.
		/// </summary>
		protected string _errorMsg = string.Empty;

        public SocketServer(BATPlugin plugin)
        {
            _plugin = plugin;
            _bgWorker = new BackgroundWorker();
            // Required for the CancelAsync call in StartAndStop. Without it, CancelAsync throws
            // InvalidOperationException.
            _bgWorker.WorkerSupportsCancellation = true;
            _bgWorker.DoWork += BgWorker_DoWork;
            _bgWorker.RunWorkerCompleted += BgWorker_RunWorkerCompleted;
        }

        public bool Busy
        {
            get { return _bgWorker.IsBusy; }
        }

        protected void BgWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            BackgroundWorker worker = sender as BackgroundWorker;
            if (worker != null)
            {
                e.Result = Receive(worker);

                // Cancellation is checked only after Receive has returned, and it wins over a
                // false result, so a stopped run is reported as stopped and not as a failure.
                if (worker.CancellationPending)
                { 
                    e.Cancel = true;

                    return;
                }

                if ((bool)e.Result == false)
                    throw new ArgumentException(_errorMsg);
            }
        }
        
        /// <summary>
        /// Error and cancel both end the loop and reset the button. A normal finish logs the
        /// outcome and starts the next round.
        /// </summary>
        protected void BgWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                _plugin.AppendText("[FAILED] " + e.Error.Message);
                _plugin.AppendText(string.Empty);

                _plugin.ToggleButton(false);
            }
            else if (e.Cancelled)
            {
                _plugin.AppendText("Testing is stopped.");
                _plugin.AppendText(string.Empty);

                _plugin.ToggleButton(false);
            }
            else
            { 
                // This branch is reached only when DoWork neither threw nor was cancelled, which
                // means Receive returned true.
                if ((bool)e.Result == true)
                    _plugin.AppendText("Testing is successful.");

                _plugin.AppendText(string.Empty);

                BackgroundWorker worker = sender as BackgroundWorker;
                if (worker != null)
                {
                    // to repeat
                    _eventAccept.Reset();
                    // The worker is no longer busy once this event is raised, so it can be
                    // restarted from inside its own completion handler.
                    worker.RunWorkerAsync(); 
                }
                else
                { 
                    _plugin.ToggleButton(false);
                }
            }
        }
        
        /// <summary>
        /// Every return path calls _eventAccept.Set after storing any error, because Receive waits
        /// on it with no timeout.
        /// </summary>
        protected void AcceptTcpClientCallback(IAsyncResult ar)
        {
            StateObject state = ar.AsyncState as StateObject;
            if (state == null)
            { 
                _errorMsg = "Wrong state object.";
                _eventAccept.Set();

                return;
            }

            if (state.Worker == null)
            { 
                _errorMsg = "No background worker.";
                _eventAccept.Set();

                return;
            }

            if (state.Listener == null)
            { 
                _errorMsg = "No server socket to accept client.";
                _eventAccept.Set();

                return;	
            }
            // If StartAndStop cancelled the run and Receive then stopped the listener, the pending
            // accept completes here. It returns without an error message, so the run counts as
            // stopped.
            if (state.Worker.CancellationPending)
            { 
                _eventAccept.Set();
                return;
            }
            
            TcpClient client = null;
            try 
            { 
                // EndAcceptTcpClient throws if the listener has already been stopped.
                client = state.Listener.EndAcceptTcpClient(ar); 
            }
            catch (Exception ex)
            { 
                _errorMsg = "Cannot finish accepting client : " + ex.Message;
                _eventAccept.Set();

                return;	
            }
            
            if (client == null)
            { 
                _errorMsg = "Cannot accept client.";
                _eventAccept.Set();

                return;	
            }
            
            _plugin.AppendText("Client connection completed.");
            
            NetworkStream stream = null;
            try 
            { 
                stream = client.GetStream();
            }
            catch (Exception ex)
            {
                client.Close();

                _errorMsg = "Getting client stream : " + ex.Message;
                _eventAccept.Set();

                return;	
            }
            if (stream == null)
            { 
                client.Close();

                _errorMsg = "Client stream is null.";
                _eventAccept.Set();

                return;
            }
            
            _plugin.AppendText("Reading test request data from client...");
            
            // Request framing is a 4-byte length in the byte order BitConverter uses on this host,
            // followed by that many bytes of UTF-8 text.
            const int LenHeader = 4;
            byte[] byHeader = new byte[LenHeader];

            int nReadBytes = 0;
            try 
            { 
                // A single Read may return fewer than 4 bytes. That is treated as a bad header
                // rather than read again.
                nReadBytes = stream.Read(byHeader, 0, byHeader.Length);
            }
            catch (Exception ex)
            {
                stream.Close();
                client.Close();

                _errorMsg = "Reading header of the test request data : " + ex.Message;
                _eventAccept.Set();

                return;
            }
            if (nReadBytes != byHeader.Length)
            {
                stream.Close();
                client.Close();
                
                _errorMsg = string.Format("Received wrong header from client : (received header size is {0}byte) ", nReadBytes);
                _eventAccept.Set();

                return;
            }

            // For example, the bytes 10 00 00 00 on a little-endian host give a length of 16.
            int nDataLength = BitConverter.ToInt32(byHeader, 0);
            if (nDataLength < 0)
            {
                stream.Close();
                client.Close();
                
                _errorMsg = string.Format("Received wrong test request data size from client : {0}", nDataLength);
                _eventAccept.Set();

                return;
            }
            if (nDataLength == 0)
            {
                stream.Close();
                client.Close();
                
                _errorMsg = "Test request data size is zero.";
                _eventAccept.Set();

                return;
            }
            
            const int LenReadBuffer = 8192;
            // For a 20000-byte request the buffer is 8192 bytes. The loop reads 8192, then 8192,
            // then the remaining 3616.
            byte[] byReadBuffer = new byte[Math.Min(nDataLength, LenReadBuffer)];
            MemoryStream reqStream = new MemoryStream();
            
            int nReceivedTotalBytes = 0;
            do 
            { 
                try
                { 
                    // The count is capped by the bytes still missing, so the loop never reads past
                    // the declared request length.
                    nReadBytes = stream.Read(byReadBuffer, 0, Math.Min(byReadBuffer.Length, nDataLength - nReceivedTotalBytes));
                }
                catch (Exception ex)
                {
                    stream.Close();
                    client.Close();

                    _errorMsg = "Reading test request data : " + ex.Message;
                    _eventAccept.Set();

                    return;
                }
                // A zero-byte read means the peer closed the connection.
                if (nReadBytes == 0)
                {
                    stream.Close();
                    client.Close();

                    _errorMsg = "Connection was closed before all test request data was received.";
                    _eventAccept.Set();

                    return;
                }
                reqStream.Write(byReadBuffer, 0, nReadBytes);
                nReceivedTotalBytes += nReadBytes;
                
                _plugin.AppendText(string.Format("----- {0} bytes are received.", nReceivedTotalBytes));
            } 
            while (nReceivedTotalBytes < nDataLength);

            byte[] byReqBytes = reqStream.ToArray();
            reqStream.Close();

            string sReqData = null;
            try
            { 
                sReqData = Encoding.UTF8.GetString(byReqBytes, 0, byReqBytes.Length);            
            }
            catch (Exception ex)
            {
                stream.Close();
                client.Close();
                
                _errorMsg = "Decoding received data to string : " + ex.Message;
                _eventAccept.Set();

                return;
            }
            if (string.IsNullOrEmpty(sReqData))
            {
                stream.Close();
                client.Close();
                 
                _errorMsg = "Decoded string is empty.";
                _eventAccept.Set();

                return;
            }

            _plugin.AppendText("Parsing XML data...");

            // SetRequest parses the text. On failure its ErrorMessage becomes this run's error.
            if (_plugin.Worker.SetRequest(sReqData) == false)
            { 
                stream.Close();
                client.Close();

                _errorMsg = _plugin.Worker.ErrorMessage;
                _eventAccept.Set();

                return;	
            }

            // A second cancellation check, so a stop that arrives while parsing skips the test.
            if (state.Worker.CancellationPending)
            { 
                stream.Close();
                client.Close();

                _eventAccept.Set();

                return;
            }
            
            _plugin.AppendText("Beginning testing...");
            
            // Run blocks this callback thread until the test ends. StartAndStop interrupts it
            // through _plugin.Worker.Cancel.
            if (_plugin.Worker.Run() == false)
            { 
                stream.Close();
                client.Close();

                _errorMsg = _plugin.Worker.ErrorMessage;
                _eventAccept.Set();

                return;
            }

            _plugin.AppendText("Creating response data...");
            
            MemoryStream ms = _plugin.Worker.GetResult();
            if (ms == null)
            {
                stream.Close();
                client.Close();

                _errorMsg = "No response data is created.";
                _eventAccept.Set();

                return;
            }
            
            _plugin.AppendText("Sending response data to client...");
            byte[] byRspData = ms.ToArray();
            try 
            {
                // The response uses the same framing as the request. The header and body are
                // merged so they go out in one Write.
                byte[] byHeaderBytes = BitConverter.GetBytes(byRspData.Length);
                byte[] byMergedBytes = new byte[byHeaderBytes.Length + byRspData.Length];
                byHeaderBytes.CopyTo(byMergedBytes, 0);
                byRspData.CopyTo(byMergedBytes, byHeaderBytes.Length);

                stream.Write(byMergedBytes, 0, byMergedBytes.Length);
            }
            catch (Exception ex)
            {
                stream.Close();
                client.Close();

                _errorMsg = "Sending response data : " + ex.Message;
                _eventAccept.Set();

                return;
            }
            
            stream.Close();
            client.Close();

            // Success is recorded before the signal so that Receive reads true.
            _result = true;
            
            _eventAccept.Set();
        }

        /// <summary>
        /// Sets up one accept cycle: it creates and starts the listener, begins an async accept,
        /// then blocks until the callback or StartAndStop sets _eventAccept. It returns false with
        /// _errorMsg set if setup fails.
        /// </summary>
        protected bool Receive(BackgroundWorker worker)
        {
            // Cleared first so a previous round's success cannot carry over.
            _result = false;

            TcpListener listener = null;
            try
            { 
                listener = new TcpListener(new IPEndPoint(ipAddress, ServPort));
            }
            catch (Exception ex)
            {
                _errorMsg = "Creating server : " + ex.Message;
				
                return _result;
            }
            try
            { 
                listener.Start();
            }
            catch (Exception ex)
            { 
			    _errorMsg = "Starting server : " + ex.Message;
                
				return _result;
            }
            
            try
            {
                _plugin.AppendText("Waiting for client to connect...");
                listener.BeginAcceptTcpClient(
                    new AsyncCallback(AcceptTcpClientCallback), 
                    new StateObject(listener, worker)); 
            }
            catch (Exception ex)
            {
                // The listener has already been started at this point, so it is stopped to free
                // the port.
                listener.Stop();
				
                _errorMsg = "Beginning accepting client : " + ex.Message;
				
                return _result;
            }
            
            _eventAccept.WaitOne();
            
            // Stopping releases the port so the next round can bind it again.
            listener.Stop();
            
            return _result;
        }

        /// <summary>
        /// Acts as a toggle. If a run is active, it requests cancellation and then unblocks
        /// whatever is waiting: the plugin worker during a test, otherwise _eventAccept while
        /// waiting for a client. If nothing is running, it starts a fresh run.
        /// </summary>
        public void StartAndStop()
        {
            if (_bgWorker.IsBusy)
            {
                _bgWorker.CancelAsync();

                if (_plugin.Worker.IsBusy)
                    _plugin.Worker.Cancel();
                else
                    _eventAccept.Set();

                _plugin.ToggleButton(false);

                return;
            }
            else
            { 
                _plugin.ToggleButton(true);

                _plugin.ChangeTab(BATTabType.Message);

                // Cleared before starting, because the previous run left the event signalled.
                _eventAccept.Reset();
                _bgWorker.RunWorkerAsync();
            }
        }
    }
}
