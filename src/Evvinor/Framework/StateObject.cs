/*
 * Holds a TcpListener and a BackgroundWorker together as one object, exposed read-only through two
 * properties after construction.
 */
using System.ComponentModel;
using System.Net.Sockets;

namespace Evvinor.Plugin.BATPlugin
{    
    public class StateObject
    {
        protected TcpListener _listener = null;

        protected BackgroundWorker _worker = null;

        public StateObject(TcpListener listener, BackgroundWorker worker)
        {
            _listener = listener;
            _worker = worker;
        }

        public TcpListener Listener
        {
            get { return _listener; }
        }

        public BackgroundWorker Worker
        {
            get { return _worker; }
        }
    }
}
