/*
 * Checks RequestItem and ResponseItem, which turn an ActionRequest or ActionResponse into display
 * rows. A RequestItem looks up its destination and action in two dictionaries of display names
 * that the caller supplies, and both kinds flatten their parameters into ParameterItem rows of
 * name and value, with HasParam giving Yes or No. The rows are compared in order as name=value
 * strings, so each expected list also fixes the order, names and joining that the items use.
 */
using System.Collections.Generic;
using Evvinor.Interface.Framework;
using Evvinor.Plugin.BATPlugin;
using Xunit;

namespace BATPlugin.Tests
{
    public class ItemTests
    {
        /// <summary>
        /// Each table has one entry, so any other destination or action shows as (Unknown), as the
        /// single-file test shows.
        /// </summary>
        private static readonly Dictionary<BATDestination, string> _destinations = new Dictionary<BATDestination, string>
        {
            { BATDestination.SYNC, "Sync" },
        };

        private static readonly Dictionary<BATAction, string> _actions = new Dictionary<BATAction, string>
        {
            { BATAction.SYNC_SETOPTION, "SetOption" },
        };

        /// <summary>
        /// Turns rows into name=value strings so a whole list, order included, is checked with one
        /// Assert.Equal.
        /// </summary>
        private static string[] Rows(IEnumerable<ParameterItem> items)
        {
            List<string> rows = new List<string>();
            foreach (ParameterItem item in items)
            {
                rows.Add(item.Parameter + "=" + item.Value);
            }
            return rows.ToArray();
        }

        [Fact]
        public void RequestItem_ListsEveryParameterThatIsSet()
        {
            // Playlist, LogFilePath, Ebook and Common stay null and most Video and Sync strings
            // stay unset, so none of them should give a row.
            RequestParameter param = new RequestParameter();
            param.FileList.Add("a.mp3");
            param.FileList.Add("b.mp3");
            param.Folder = "C:\\Music";
            param.Video = new VideoRequestParameter();
            param.Video.SourcePath = "in.avi";
            param.Video.BitRate = "128";
            param.Sync = new SyncRequestParameter();
            param.Sync.AutoSyncOnOff = true;
            param.Sync.SyncType = "Calendar";
            param.Contact = new ContactRequestParameter();
            param.Contact.SIM = true;
            param.Backup = new BackupRequestParameter();
            param.Backup.Category.Add("Contacts");
            param.Backup.Category.Add("Message");

            RequestItem item = new RequestItem(new ActionRequest(BATDestination.SYNC, "9", BATAction.SYNC_SETOPTION, param), _destinations, _actions);

            Assert.Equal("9", item.ActionID);
            Assert.Equal("Sync", item.Destination);
            Assert.Equal("SetOption", item.Action);
            Assert.Equal("Yes", item.HasParam);
            // The two files are joined by ';' under FileList, nested parts carry their group as a
            // prefix, and AutoSyncOnOff shows as SyncOnOff. GroupSyncOption was never set yet
            // still gives a False row once a Sync part exists, while unset strings give none, and
            // the two backup categories are joined by '/'.
            Assert.Equal(new[]
            {
                "FileList=a.mp3;b.mp3",
                "Folder=C:\\Music",
                "Video:SourcePath=in.avi",
                "Video:BitRate=128",
                "Sync:SyncOnOff=True",
                "Sync:SyncType=Calendar",
                "Sync:GroupSyncOption=False",
                "Contact:SIM=True",
                "Contact:Category=Contacts/Message",
            }, Rows(item.Params));
        }

        [Fact]
        public void RequestItem_ListsASingleFileAndUnknownNames()
        {
            RequestParameter param = new RequestParameter();
            // With exactly one file the row is named File instead of FileList.
            param.FileList.Add("only.mp3");

            RequestItem item = new RequestItem(new ActionRequest(BATDestination.HOST_MUSIC, "1", BATAction.HOST_MUSIC_IMPORT, param), _destinations, _actions);

            Assert.Equal("(Unknown)", item.Destination);
            Assert.Equal("(Unknown)", item.Action);
            Assert.Equal(new[] { "File=only.mp3" }, Rows(item.Params));
        }

        [Fact]
        public void RequestItem_WithoutParametersHasNone()
        {
            // Sync is null here, so not even the GroupSyncOption row of the first test appears and
            // the list is empty.
            RequestItem item = new RequestItem(new ActionRequest(BATDestination.SYNC, "1", BATAction.SYNC_SETOPTION, new RequestParameter()), _destinations, _actions);

            Assert.Equal("No", item.HasParam);
            Assert.Empty(item.Params);
        }

        [Fact]
        public void ResponseItem_ShowsTheErrorCodeAndItsDescription()
        {
            ActionResponse response = new ActionResponse("4", BATErrorCode.ACTION_TIMEOUT);
            response.ElapsedTime = "00:00:05";
            // Unlike the XML report's readable phrase, a ResponseItem shows the error code's
            // member name.
            ResponseItem item = new ResponseItem(response);

            Assert.Equal("ACTION_TIMEOUT", item.ErrorMessage);
            Assert.Equal("00:00:05", item.ElapsedTime);
            Assert.Equal("No", item.HasParam);

            response.Parameter.ErrorDescription = "took too long";
            item = new ResponseItem(response);

            Assert.Equal("Yes", item.HasParam);
            // Only the description gives a row; ValidFileCount and TotalValidFileSize, left at
            // zero, give none.
            Assert.Equal(new[] { "ErrorDescription=took too long" }, Rows(item.Params));
        }
    }
}
