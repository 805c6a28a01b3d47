/*
 * Checks XmlToData.GetRequestInfo, which reads an XML list of action requests and builds an
 * ActionRequest for each ActionRequest element, in document order. Destination and action texts
 * become BATDestination and BATAction values, INVALID where they match nothing, and the Parameter
 * block fills the matching parts of RequestParameter. Input it cannot use gives null, while a root
 * with no ActionRequest children gives an empty list; in both cases ErrorMessage, which starts
 * with "Loading XML : ", says why.
 */
using System.Collections.Generic;
using Evvinor.Interface.Framework;
using Evvinor.Plugin.BATPlugin;
using Xunit;

namespace BATPlugin.Tests
{
    public class XmlToDataTests
    {
        [Fact]
        public void GetRequestInfo_ReadsEachActionAndItsParameters()
        {
            // The first FileList has padding, an empty entry and a line break; the second request
            // repeats SyncType and spells its element MultimediaSyncSource; KeyCode is given as
            // the key name return.
            string text =
                "<ActionRequests>" +
                "<ActionRequest><ActionID>1</ActionID><Destination>pc/Music</Destination><Action>Import</Action>" +
                "<Parameter><FileList> a.mp3 ;;\r\n b.mp3; </FileList><Folder>C:\\Music</Folder></Parameter></ActionRequest>" +
                "<ActionRequest><ActionID>2</ActionID><Destination>Sync</Destination><Action>setOption</Action>" +
                "<Parameter><Sync><SyncOnOff>true</SyncOnOff><SyncType>Calendar</SyncType><SyncType>Unknown</SyncType>" +
                "<GroupSyncOption>False</GroupSyncOption><MultimediaSyncSource>WMP</MultimediaSyncSource></Sync>" +
                "<Video><SourcePath>in.avi</SourcePath><Format>MP4</Format></Video></Parameter></ActionRequest>" +
                "<ActionRequest><ActionID>3</ActionID><Destination>Device/Contacts</Destination><Action>Import</Action>" +
                "<Parameter><Contacts><Password>1234</Password><SIM>TRUE</SIM></Contacts></Parameter></ActionRequest>" +
                "<ActionRequest><ActionID>4</ActionID><Destination>Device/Backup</Destination><Action>Backup</Action>" +
                "<Parameter><Backup><Category>Contacts/Nothing/App.Java</Category></Backup></Parameter></ActionRequest>" +
                "<ActionRequest><ActionID>5</ActionID><Destination>Common</Destination><Action>PressKey</Action>" +
                "<Parameter><Common><KeyCode>return</KeyCode></Common></Parameter></ActionRequest>" +
                "</ActionRequests>";

            List<ActionRequest> requests = new XmlToData().GetRequestInfo(text);

            Assert.Equal(5, requests.Count);
            Assert.Equal(new[] { "1", "2", "3", "4", "5" }, requests.ConvertAll(r => r.ActionID));

            // Texts match regardless of case: pc/Music gives HOST_MUSIC and setOption gives
            // SYNC_SETOPTION below.
            Assert.Equal(BATDestination.HOST_MUSIC, requests[0].Destination);
            Assert.Equal(BATAction.HOST_MUSIC_IMPORT, requests[0].Action);
            // " a.mp3 ;;\r\n b.mp3; " gives exactly two names: the text is split on ';', spaces
            // and the line break are trimmed and the empty pieces are dropped.
            Assert.Equal(new[] { "a.mp3", "b.mp3" }, requests[0].Parameter.FileList);
            Assert.Equal("C:\\Music", requests[0].Parameter.Folder);

            // Boolean texts are read regardless of case (true, False, and TRUE below); of the two
            // SyncType elements the first, Calendar, is kept.
            Assert.Equal(BATAction.SYNC_SETOPTION, requests[1].Action);
            SyncRequestParameter sync = requests[1].Parameter.Sync;
            Assert.True(sync.AutoSyncOnOff);
            Assert.Equal("Calendar", sync.SyncType);
            Assert.False(sync.GroupSyncOption);
            // The element MultimediaSyncSource fills the property spelled MuitimediaSyncSource.
            Assert.Equal("WMP", sync.MuitimediaSyncSource);
            Assert.Equal("in.avi", requests[1].Parameter.Video.SourcePath);
            Assert.Equal("MP4", requests[1].Parameter.Video.Format);

            // The Contacts element fills the Contact part.
            Assert.Equal(BATAction.DEVICE_CONTACTS_IMPORT, requests[2].Action);
            Assert.Equal("1234", requests[2].Parameter.Contact.Password);
            Assert.True(requests[2].Parameter.Contact.SIM);

            Assert.Equal(BATAction.DEVICE_BACKUP_BACKUP, requests[3].Action);
            // The category text is split on '/' and Nothing is not kept, so three names give two.
            Assert.Equal(new[] { "Contacts", "App.Java" }, requests[3].Parameter.Backup.Category);

            Assert.Equal(BATDestination.COMMON, requests[4].Destination);
            Assert.Equal(BATAction.COMMON_PRESSKEY, requests[4].Action);
            // The key name return becomes the code 0x0D, that is 13, stored as a ushort.
            Assert.Equal((ushort)0x0D, requests[4].Parameter.Common.KeyCode);
        }

        [Fact]
        public void GetRequestInfo_UnknownDestinationOrActionIsInvalid()
        {
            string text =
                "<ActionRequests>" +
                "<ActionRequest><ActionID>1</ActionID><Destination>PC/Radio</Destination><Action>Import</Action></ActionRequest>" +
                "<ActionRequest><ActionID>2</ActionID><Destination>PC/Music</Destination><Action>Dance</Action></ActionRequest>" +
                "</ActionRequests>";

            List<ActionRequest> requests = new XmlToData().GetRequestInfo(text);

            // An unmatched destination leaves the action INVALID too, even though Import resolves
            // for a music destination in the first test.
            Assert.Equal(BATDestination.INVALID, requests[0].Destination);
            Assert.Equal(BATAction.INVALID, requests[0].Action);
            // A matched destination is kept when its action is not, and neither request needs a
            // Parameter element to be read.
            Assert.Equal(BATDestination.HOST_MUSIC, requests[1].Destination);
            Assert.Equal(BATAction.INVALID, requests[1].Action);
        }

        [Theory]
        [InlineData("not xml at all", "Loading XML : Data at the root level is invalid")]
        [InlineData("<Requests><ActionRequest /></Requests>", "Loading XML : No 'ActionRequests' tag")]
        [InlineData("<ActionRequests></ActionRequests>", "Loading XML : No child nodes in 'ActionRequests'.")]
        public void GetRequestInfo_RejectsWhatIsNotARequestList(string text, string message)
        {
            XmlToData xmlToData = new XmlToData();

            // Each rejected input gives null, not an empty list.
            Assert.Null(xmlToData.GetRequestInfo(text));
            // StartsWith is used because for text that is not XML the parser's own message follows
            // the prefix and goes on past the part given here.
            Assert.StartsWith(message, xmlToData.ErrorMessage);
        }

        [Fact]
        public void GetRequestInfo_RootWithoutActionRequestGivesAnEmptyList()
        {
            XmlToData xmlToData = new XmlToData();

            // A root whose only child is not an ActionRequest gives an empty list, not null, yet
            // ErrorMessage is still set, so a caller must tell null from empty to know whether the
            // input was rejected.
            Assert.Empty(xmlToData.GetRequestInfo("<ActionRequests><Other /></ActionRequests>"));
            Assert.Equal("Loading XML : No action requests.", xmlToData.ErrorMessage);
        }
    }
}
