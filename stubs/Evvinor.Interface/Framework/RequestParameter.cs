// Stand-in for the Evvinor host's interface: the parameters of an ActionRequest.
using System.Collections.Generic;

namespace Evvinor.Interface.Framework
{
    public class RequestParameter
    {
        public List<string> FileList { get; } = new List<string>();

        public string File
        {
            get { return (FileList.Count > 0) ? FileList[0] : null; }
        }

        public string Folder { get; set; }

        public string Playlist { get; set; }

        public string LogFilePath { get; set; }

        public VideoRequestParameter Video { get; set; }

        public EbookRequestParameter Ebook { get; set; }

        public SyncRequestParameter Sync { get; set; }

        public ContactRequestParameter Contact { get; set; }

        public BackupRequestParameter Backup { get; set; }

        public CommonRequestParameter Common { get; set; }
    }

    public class VideoRequestParameter
    {
        public string SourcePath { get; set; }

        public string TargetPath { get; set; }

        public string Format { get; set; }

        public string Resolution { get; set; }

        public string BitRate { get; set; }

        public string FrameRate { get; set; }
    }

    public class EbookRequestParameter
    {
        public string ImageFile { get; set; }
    }

    public class SyncRequestParameter
    {
        public bool AutoSyncOnOff { get; set; }

        public string SyncType { get; set; }

        public string SyncProvider { get; set; }

        public string SyncFolder { get; set; }

        public bool GroupSyncOption { get; set; }

        public string AccountID { get; set; }

        public string AccountPassword { get; set; }

        public string MuitimediaSyncSource { get; set; }
    }

    public class ContactRequestParameter
    {
        public string Password { get; set; }

        public bool SIM { get; set; }
    }

    public class BackupRequestParameter
    {
        public List<string> Category { get; } = new List<string>();
    }

    public class CommonRequestParameter
    {
        public ushort KeyCode;
    }
}
