// Stand-in for the Evvinor host's interface: the host's logger.
namespace Evvinor.Interface.Util
{
    public interface ILogger
    {
        void Log(string msg, int callStackDepth);
    }
}
