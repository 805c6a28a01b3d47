/*
 * Serialises the collected action responses into an indented XML report held in memory. The caller
 * sets ModelName, EvvinorVersion and Responses, then calls ConvertResponseInfoToXml. The result is
 * one ActionResponses root with the version and model name, followed by one ActionResponse per
 * entry. Each entry carries its error code, a short text taken from the table built in the
 * constructor, and its file counts. The method returns null when there are no responses or when
 * nothing could be written.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using Evvinor.Interface.Framework;


namespace Evvinor.Plugin.BATPlugin
{
    public class DataToXml
    {
        /// <summary>
        /// Left null when never set, and then written as "(No device connected)".
        /// </summary>
        private string _modelName;
        /// <summary>
        /// Keyed by action ID; each key is written as that entry's ActionID element.
        /// </summary>
        private Dictionary<string, ActionResponse> _dicRsp;
        /// <summary>
        /// Maps a numeric error code to short report text. Dictionary.Add throws if two listed
        /// BATErrorCode members share a value, so every value in the table must be distinct.
        /// </summary>
        private Dictionary<int, string> _dicError = new Dictionary<int, string>();
        private string _version = string.Empty;

        public DataToXml()
        {
            _dicError.Add((int)BATErrorCode.NORMAL_COMPLETED, "Success");                          //0
            _dicError.Add((int)BATErrorCode.FAIL, "General Failure");
            _dicError.Add((int)BATErrorCode.MORE_DATA, "More Data");
            _dicError.Add((int)BATErrorCode.CANNOT_ACCESS_DATABASE, "Cannot Access");
            _dicError.Add((int)BATErrorCode.ITEM_NOT_FOUND, "Not Found");
            _dicError.Add((int)BATErrorCode.ALREADY_EXIST, "Already Exist");
            _dicError.Add((int)BATErrorCode.MEMORY_FULL, "Memory Full");
            _dicError.Add((int)BATErrorCode.INVALID_ITEM_CONTENTS, "Invalid Contents");
            _dicError.Add((int)BATErrorCode.RESERVED_ERROR1, "Reserved 1");
            _dicError.Add((int)BATErrorCode.RESERVED_ERROR2, "Reserved 2");
            _dicError.Add((int)BATErrorCode.RESERVED_ERROR3, "Reserved 3");
            _dicError.Add((int)BATErrorCode.FDN_ACCESS_NOT_ALLOWED, "FDN Access");
            _dicError.Add((int)BATErrorCode.FDN_SEND_ACCESS_NOT_ALLOWED, "FDN Send Access");
            _dicError.Add((int)BATErrorCode.USER_CANCELED, "Cancelled By User");
            _dicError.Add((int)BATErrorCode.MEMORY_FULL_PARTIAL, "Memory Full Partial");
            _dicError.Add((int)BATErrorCode.INVALID_ACCOUNT, "Invalid Account");
            _dicError.Add((int)BATErrorCode.ACTION_TIMEOUT, "Timeout");
            _dicError.Add((int)BATErrorCode.FILE_NOT_FOUND, "File Not Found");
            _dicError.Add((int)BATErrorCode.FOLDER_NOT_FOUND, "Folder Not Found");
            _dicError.Add((int)BATErrorCode.CANNOT_READ_FILE, "Cannot Read File");
            _dicError.Add((int)BATErrorCode.CANNOT_WRITE_FILE, "Cannot Write File");
            _dicError.Add((int)BATErrorCode.CANNOT_ACCESS_FOLDER, "Cannot Access Folder");
            _dicError.Add((int)BATErrorCode.EMPTY_CONTAINER, "Empty Container");
            _dicError.Add((int)BATErrorCode.NO_PLAYLIST, "No Playlist");
            _dicError.Add((int)BATErrorCode.INVALID_PARAMETER, "Invalid Parameter");
            _dicError.Add((int)BATErrorCode.LOGIN_FAILURE, "Login Failure");
            _dicError.Add((int)BATErrorCode.DEVICE_NOT_CONNECTED, "Device Not Connected");           //26
            _dicError.Add((int)BATErrorCode.VIDEO_FORMAT_NOT_SUPPORTED, "Not Supported Format");     //27
            _dicError.Add((int)BATErrorCode.DESTINATION_NOT_SUPPORT_SIM_CONTACT, "Not Support SIM Contacts");
            _dicError.Add((int)BATErrorCode.CODE_BLOCKED, "Code Blocked");                         //100
            _dicError.Add((int)BATErrorCode.REMAIN_1_COUNT, "1 Attempt Left");
            _dicError.Add((int)BATErrorCode.REMAIN_2_COUNT, "2 Attempts Left");                    //102
            _dicError.Add((int)BATErrorCode.ALREADY_STOP, "Already Stopped");                      //1001
            _dicError.Add((int)BATErrorCode.ALREADY_PLAYING, "Already Playing");                   //1002
            _dicError.Add((int)BATErrorCode.ALREADY_CLOSE, "Already Closed");                      //1003
            _dicError.Add((int)BATErrorCode.ALREADY_OPEN, "Already Open");                         //1004
            _dicError.Add((int)BATErrorCode.DEVICE_NOT_SUPPORTED, "Device Not Supported");         //65532
            _dicError.Add((int)BATErrorCode.ACTION_NOT_IMPLEMENTED, "Action Not Implemented");     //65533
            _dicError.Add((int)BATErrorCode.ACTION_NOT_SUPPORTED, "Action Not Supported");         //65534
            _dicError.Add((int)BATErrorCode.UNKNOWN, "Unknown Error");                             //65535
        }

        public string ModelName
        {
            set
            {
                _modelName = value;
            }
        }

        public string EvvinorVersion
        {
            set
            {
                // Null is stored as empty so that the Version element is always written.
                _version = (value == null) ? string.Empty : value;
            }
        }

        public Dictionary<string, ActionResponse> Responses
        {
            set
            {
                _dicRsp = value;
            }
        }

        public MemoryStream ConvertResponseInfoToXml()
        {
            // A null or empty response set returns null, so callers must handle a missing report.
            if (_dicRsp == null || _dicRsp.Count == 0)
            {
                return null;
            }

            StreamWriter writer = null;
            MemoryStream ms = new MemoryStream();
            try
            {
                writer = new StreamWriter(ms);
            }
            catch
            {
                ms.Close();
                return null;
            }

            // create xml.writer with ident.
            XmlWriterSettings setting = new XmlWriterSettings();
            setting.Indent = true;
            setting.IndentChars = "  ";
            setting.NewLineOnAttributes = true;
            setting.NewLineChars = "\r\n";
            XmlWriter xml = XmlWriter.Create(writer, setting);

            if (xml == null)
            {
                writer.Close();
                ms.Close();
                return null;
            }

            // write to xml 
            xml.WriteStartElement("ActionResponses");
            xml.WriteElementString("Version", _version);
            xml.WriteElementString("ModelName", _modelName == null ? "(No device connected)" : _modelName);

            // Reused as the TryGetValue out target on every loop pass.
            string errorMessage = null;
            int errorCode = 0;
            foreach (KeyValuePair<string, ActionResponse> kvp in _dicRsp)
            {
                xml.WriteStartElement("ActionResponse");
                xml.WriteElementString("ActionID", kvp.Key);
                xml.WriteElementString("ElapsedTime", kvp.Value.ElapsedTime);
                xml.WriteStartElement("Parameter");
                // The enum is cast to int to look up the table. For example, code 100
                // (CODE_BLOCKED) is written as ErrorMessage "Code Blocked", while an unmapped code
                // such as 5000 keeps its number but gets "Unknown Error".
                errorCode = (int)kvp.Value.Parameter.ErrorCode;
                xml.WriteElementString("ErrorCode", errorCode.ToString());
                xml.WriteElementString("ErrorMessage", _dicError.TryGetValue(errorCode, out errorMessage) ? errorMessage : "Unknown Error");
                xml.WriteElementString("Description", kvp.Value.Parameter.ErrorDescription);
                xml.WriteElementString("ValidFileCount", kvp.Value.Parameter.ValidFileCount.ToString());
                xml.WriteElementString("TotalValidFileSize", kvp.Value.Parameter.TotalValidFileSize.ToString());
                
                // Closes Parameter first and then ActionResponse; swapping or dropping one would
                // nest the next entry wrongly.
                xml.WriteEndElement();
                xml.WriteEndElement();
            }

            xml.WriteEndElement();
            xml.Close();

            // Checked after the XML writer is closed, so an empty stream means nothing was
            // written.
            if (ms.Length == 0)
            {
                writer.Close();
                ms.Close();
                return null;
            }

            // Both writers are closed before returning, so the caller receives a closed
            // MemoryStream. Its bytes are still available through ToArray, but reading or seeking
            // it throws.
            writer.Close();
            ms.Close();

            return ms;
        }
    }
}
