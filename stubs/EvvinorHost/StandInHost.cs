// Stand-in for the Evvinor program: the host's side of the plug-in interface, with no device.
using System;
using System.Threading;
using Evvinor.Interface.Framework;
using Evvinor.Interface.Util;

namespace Evvinor.Host
{
    public class StandInHost : IPluginHost, ILogger
    {
        public bool IsEvvinorBATMode
        {
            get { return true; }
        }

        public ILogger EvvinorLogger
        {
            get { return this; }
        }

        public string EvvinorVersion
        {
            get { return typeof(StandInHost).Assembly.GetName().Version.ToString(); }
        }

        public string ModelName
        {
            get { return null; }
        }

        public void Log(string msg, int callStackDepth)
        {
            Console.WriteLine(msg);
        }

        public void SendPluginMessage(PluginBase sender, object message)
        {
            ActionRequest request = message as ActionRequest;
            if (request == null)
            {
                return;
            }

            BATErrorCode errorCode = BATErrorCode.NORMAL_COMPLETED;
            if (request.Action == BATAction.INVALID)
            {
                errorCode = BATErrorCode.ACTION_NOT_SUPPORTED;
            }
            else if (request.Destination.ToString().StartsWith("DEVICE_"))
            {
                errorCode = BATErrorCode.DEVICE_NOT_CONNECTED;
            }

            ThreadPool.QueueUserWorkItem((state) => sender.OnReceivePluginMessage(new ActionResponse(request.ActionID, errorCode)));
        }
    }
}
