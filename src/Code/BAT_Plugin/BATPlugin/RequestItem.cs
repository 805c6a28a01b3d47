/*
 * Converts an ActionRequest into a display row. Destination and action names are looked up in
 * caller-supplied tables and fall back to "(Unknown)". The request's parameters are flattened into
 * a list of name/value items in a fixed order. Strings appear only when non-empty. The Sync and
 * Contact flags appear as "True" or "False" whenever their group is present. Dereferences
 * Parameter, FileList and Backup.Category without null checks, so those must be set where used.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Evvinor.Interface.Framework;
using System.Collections.ObjectModel;

namespace Evvinor.Plugin.BATPlugin
{
    public class RequestItem
    {
        private string _actionId;
        private string _destination;
        private string _action;
        private ObservableCollection<ParameterItem> _params = new ObservableCollection<ParameterItem>();
        private string _progress = string.Empty;

        public string ActionID
        {
            get { return _actionId; }
        }

        public string Destination
        {
            get { return _destination; }
        }

        public string Action
        {
            get { return _action; }
        }

        /// <summary>
        /// A display string, "Yes" or "No", rather than a bool.
        /// </summary>
        public string HasParam
        {
            get { return (_params.Count > 0) ? "Yes" : "No"; }
        }

        /// <summary>
        /// The only mutable field; starts empty and is set from outside after the row is built.
        /// </summary>
        public string Progress
        {
            get { return _progress; }
            set { _progress = value; }
        }

        public ObservableCollection<ParameterItem> Params
        {
            get { return _params; }
        }

        public RequestItem(ActionRequest request, Dictionary<BATDestination, string> dicDestination, Dictionary<BATAction, string> dicAction)
        {
            _actionId = request.ActionID;
            // An ID missing from either table is shown as "(Unknown)" instead of throwing.
            _destination = (dicDestination.ContainsKey(request.Destination)) ? dicDestination[request.Destination] : "(Unknown)";
            _action = (dicAction.ContainsKey(request.Action)) ? dicAction[request.Action] : "(Unknown)";

            // make a parameter list
            if (request.Parameter.FileList.Count >= 2)
            {
                StringBuilder sb = new StringBuilder();
                foreach (string fileName in request.Parameter.FileList)
                {
                    sb.Append(fileName).Append(';');
                }
                // Drops the trailing ';'; at least two separators were appended, so the length is
                // at least 2 here.
                sb.Remove(sb.Length - 1, 1);
                if (sb.Length > 0)
                {
                    _params.Add(new ParameterItem("FileList", sb.ToString()));
                }
            }
            else if (!string.IsNullOrEmpty(request.Parameter.File))
            {
                _params.Add(new ParameterItem("File", request.Parameter.File));
            }

            if (!string.IsNullOrEmpty(request.Parameter.Folder))
            {
                _params.Add(new ParameterItem("Folder", request.Parameter.Folder));
            }

            if (!string.IsNullOrEmpty(request.Parameter.Playlist))
            {
                _params.Add(new ParameterItem("Playlist", request.Parameter.Playlist));
            }

            if (!string.IsNullOrEmpty(request.Parameter.LogFilePath))
            {
                _params.Add(new ParameterItem("LogFilePath", request.Parameter.LogFilePath));
            }

            // The Video group adds items only when present, and then one item for each of its
            // non-empty fields.
            if (request.Parameter.Video != null)
            {
                if (!string.IsNullOrEmpty(request.Parameter.Video.SourcePath))
                {
                    _params.Add(new ParameterItem("Video:SourcePath", request.Parameter.Video.SourcePath));
                }

                if (!string.IsNullOrEmpty(request.Parameter.Video.TargetPath))
                {
                    _params.Add(new ParameterItem("Video:TargetPath", request.Parameter.Video.TargetPath));
                }

                if (!string.IsNullOrEmpty(request.Parameter.Video.Format))
                {
                    _params.Add(new ParameterItem("Video:Format", request.Parameter.Video.Format));
                }

                if (!string.IsNullOrEmpty(request.Parameter.Video.Resolution))
                {
                    _params.Add(new ParameterItem("Video:Resolution", request.Parameter.Video.Resolution));
                }

                if (!string.IsNullOrEmpty(request.Parameter.Video.BitRate))
                {
                    _params.Add(new ParameterItem("Video:BitRate", request.Parameter.Video.BitRate));
                }

                if (!string.IsNullOrEmpty(request.Parameter.Video.FrameRate))
                {
                    _params.Add(new ParameterItem("Video:FrameRate", request.Parameter.Video.FrameRate));
                }
            }

            if (request.Parameter.Sync != null)
            {
                // Both Sync booleans are always listed once the group exists, even when false.
                _params.Add(new ParameterItem("Sync:SyncOnOff", (request.Parameter.Sync.AutoSyncOnOff) ? "True" : "False"));
                
                if (!string.IsNullOrEmpty(request.Parameter.Sync.SyncType))
                {
                    _params.Add(new ParameterItem("Sync:SyncType", request.Parameter.Sync.SyncType));
                }

                if (!string.IsNullOrEmpty(request.Parameter.Sync.SyncProvider))
                {
                    _params.Add(new ParameterItem("Sync:SyncProvider", request.Parameter.Sync.SyncProvider));
                }

                if (!string.IsNullOrEmpty(request.Parameter.Sync.SyncFolder))
                {
                    _params.Add(new ParameterItem("Sync:SyncFolder", request.Parameter.Sync.SyncFolder));
                }

                _params.Add(new ParameterItem("Sync:GroupSyncOption", (request.Parameter.Sync.GroupSyncOption) ? "True" : "False"));
                
                if (!string.IsNullOrEmpty(request.Parameter.Sync.AccountID))
                {
                    _params.Add(new ParameterItem("Sync:AccountID", request.Parameter.Sync.AccountID));
                }

                if (!string.IsNullOrEmpty(request.Parameter.Sync.AccountPassword))
                {
                    _params.Add(new ParameterItem("Sync:AccountPassword", request.Parameter.Sync.AccountPassword));
                }

                if (!string.IsNullOrEmpty(request.Parameter.Sync.MuitimediaSyncSource))
                {
                    _params.Add(new ParameterItem("Sync:MuitimediaSyncSource", request.Parameter.Sync.MuitimediaSyncSource));
                }
            }

            if (request.Parameter.Contact != null)
            {
                if (!string.IsNullOrEmpty(request.Parameter.Contact.Password))
                {
                    _params.Add(new ParameterItem("Contact:Password", request.Parameter.Contact.Password));
                }

                // SIM is always listed when a Contact group exists, even when Password is empty.
                _params.Add(new ParameterItem("Contact:SIM", (request.Parameter.Contact.SIM) ? "True" : "False"));
            }

            // Backup categories are joined with '/' under the name "Contact:Category", e.g.
            // ["A","B"] gives "A/B".
            if (request.Parameter.Backup != null && request.Parameter.Backup.Category.Count > 0)
            {
                StringBuilder sb = new StringBuilder();
                foreach (string category in request.Parameter.Backup.Category)
                {
                    sb.Append(category).Append('/');
                }
                // Removes the trailing '/'. A single empty category leaves length 0 here, which
                // the check below skips.
                sb.Remove(sb.Length - 1, 1);
                if (sb.Length > 0)
                {
                    _params.Add(new ParameterItem("Contact:Category", sb.ToString()));
                }
            }
        }
    }
}
