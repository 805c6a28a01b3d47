// Stand-in for the Evvinor host's interface: what the host offers its plug-ins.
using Evvinor.Interface.Util;

namespace Evvinor.Interface.Framework
{
    public interface IPluginHost
    {
        bool IsEvvinorBATMode { get; }

        ILogger EvvinorLogger { get; }

        string EvvinorVersion { get; }

        // the connected device's model, null when none
        string ModelName { get; }

        // the host runs the ActionRequest it is handed and answers later through sender.OnReceivePluginMessage
        void SendPluginMessage(PluginBase sender, object message);
    }
}
