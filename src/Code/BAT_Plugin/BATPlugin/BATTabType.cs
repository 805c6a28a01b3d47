/*
 * Names the two view tabs that ChangeTab can select.
 */
namespace Evvinor.Plugin.BATPlugin
{
    public enum BATTabType
    {
        Message = 0,
        Report = 1,
    }
}
