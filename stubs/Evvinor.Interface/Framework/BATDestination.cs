// Stand-in for the Evvinor host's interface: where an action runs.
namespace Evvinor.Interface.Framework
{
    public enum BATDestination
    {
        INVALID,
        HOST_MUSIC,
        HOST_PHOTO,
        HOST_VIDEO,
        HOST_EBOOK,
        DEVICE_MAIN,
        TRANSFER,
        SYNC,
        DEVICE_MUSIC,
        DEVICE_PHOTO,
        DEVICE_VIDEO,
        DEVICE_EBOOK,
        DEVICE_CONTACTS,
        DEVICE_BACKUP,
        HOST_MULTIMEDIA,
        DEVICE_MULTIMEDIA,
        COMMON,
    }
}
