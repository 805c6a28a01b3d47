/*
 * Checks DataToXml, which turns ActionResponse objects keyed by action ID into an XML report. Each
 * test sets EvvinorVersion, ModelName and Responses, calls ConvertResponseInfoToXml and parses the
 * returned stream, so the assertions are on element names and their text. The report is an
 * ActionResponses root holding Version, ModelName and an ActionResponse element for each response,
 * each with ActionID, ElapsedTime and a Parameter block.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml;
using Evvinor.Interface.Framework;
using Evvinor.Plugin.BATPlugin;
using Xunit;

namespace BATPlugin.Tests
{
    public class DataToXmlTests
    {
        /// <summary>
        /// The bytes are copied out with ToArray because it takes the whole buffer wherever the
        /// returned stream's position was left, so Load always starts at the first byte.
        /// </summary>
        private static XmlElement Convert(string modelName, Dictionary<string, ActionResponse> responses)
        {
            DataToXml dataToXml = new DataToXml();
            dataToXml.EvvinorVersion = "1.2.3";
            dataToXml.ModelName = modelName;
            dataToXml.Responses = responses;

            MemoryStream ms = dataToXml.ConvertResponseInfoToXml();
            XmlDocument xdoc = new XmlDocument();
            xdoc.Load(new MemoryStream(ms.ToArray()));
            return xdoc.DocumentElement;
        }

        [Fact]
        public void ConvertResponseInfoToXml_WritesTheReportOfEachResponse()
        {
            // The assertions below expect the two responses in the order they were added to the
            // dictionary.
            ActionResponse done = new ActionResponse("7", BATErrorCode.NORMAL_COMPLETED);
            done.ElapsedTime = "00:00:01";
            done.Parameter.ValidFileCount = 2;
            // 5000000000 is above int.MaxValue (2147483647), so the text asserted below shows the
            // size is written as a full long.
            done.Parameter.TotalValidFileSize = 5000000000;
            ActionResponse failed = new ActionResponse("8", BATErrorCode.DEVICE_NOT_CONNECTED);
            failed.ElapsedTime = "00:00:02";
            failed.Parameter.ErrorDescription = "no device";
            Dictionary<string, ActionResponse> responses = new Dictionary<string, ActionResponse>();
            responses.Add("7", done);
            responses.Add("8", failed);

            XmlElement root = Convert("SGH-X", responses);

            Assert.Equal("ActionResponses", root.Name);
            Assert.Equal("1.2.3", root["Version"].InnerText);
            Assert.Equal("SGH-X", root["ModelName"].InnerText);
            XmlNodeList items = root.SelectNodes("ActionResponse");
            Assert.Equal(2, items.Count);
            Assert.Equal("7", items[0]["ActionID"].InnerText);
            Assert.Equal("00:00:01", items[0]["ElapsedTime"].InnerText);
            // The code is written as the enum's number, 0 here and 26 for DEVICE_NOT_CONNECTED,
            // while ErrorMessage holds a readable phrase, not the member name.
            Assert.Equal("0", items[0]["Parameter"]["ErrorCode"].InnerText);
            Assert.Equal("Success", items[0]["Parameter"]["ErrorMessage"].InnerText);
            Assert.Equal("2", items[0]["Parameter"]["ValidFileCount"].InnerText);
            Assert.Equal("5000000000", items[0]["Parameter"]["TotalValidFileSize"].InnerText);
            Assert.Equal("8", items[1]["ActionID"].InnerText);
            Assert.Equal("26", items[1]["Parameter"]["ErrorCode"].InnerText);
            Assert.Equal("Device Not Connected", items[1]["Parameter"]["ErrorMessage"].InnerText);
            // ErrorDescription is written under the element name Description.
            Assert.Equal("no device", items[1]["Parameter"]["Description"].InnerText);
        }

        [Fact]
        public void ConvertResponseInfoToXml_NamesAMissingDeviceAndAnUnlistedCode()
        {
            Dictionary<string, ActionResponse> responses = new Dictionary<string, ActionResponse>();
            // The test expects 500 to have no message of its own: the number is still written and
            // the message falls back to Unknown Error.
            responses.Add("1", new ActionResponse("1", (BATErrorCode)500));

            XmlElement root = Convert(null, responses);

            Assert.Equal("(No device connected)", root["ModelName"].InnerText);
            Assert.Equal("500", root["ActionResponse"]["Parameter"]["ErrorCode"].InnerText);
            Assert.Equal("Unknown Error", root["ActionResponse"]["Parameter"]["ErrorMessage"].InnerText);
        }

        [Fact]
        public void ConvertResponseInfoToXml_GivesNullWithoutResponses()
        {
            DataToXml dataToXml = new DataToXml();
            // A new converter has Responses unset; that, like an empty dictionary, gives null
            // instead of a stream, so callers must check for null.
            Assert.Null(dataToXml.ConvertResponseInfoToXml());

            dataToXml.Responses = new Dictionary<string, ActionResponse>();
            Assert.Null(dataToXml.ConvertResponseInfoToXml());
        }
    }
}
