// Stand-in for the Evvinor host's interface: the base class of a plug-in.
namespace Evvinor.Interface.Framework
{
    public class PluginBase
    {
        public PluginBase(IPluginHost pluginHost)
        {
            PluginHost = pluginHost;
        }

        public IPluginHost PluginHost { get; set; }

        public string PluginName { get; set; }

        public bool IsServiceAvailable { get; set; }

        public object MainView { get; set; }

        public virtual void LoadPlugin()
        {
        }

        public virtual void UnloadPlugin()
        {
        }

        public virtual bool OnReceivePluginMessage(object param)
        {
            return false;
        }
    }
}
