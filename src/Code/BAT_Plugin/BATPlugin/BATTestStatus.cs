/*
 * Progress states that the plug-in passes to the view's UpdateProgress.
 */
namespace Evvinor.Plugin.BATPlugin
{
    public enum BATTestStatus
    {
        None = 0,
        Testing = 1,
        Success = 2,
        Failure = 3,
        Cancelled = 4,
    }
}
