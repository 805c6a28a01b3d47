/*
 * Converts an ActionResponse into a display row. It copies the action ID and elapsed time. The
 * error code is shown as the enum's own name rather than the report text DataToXml uses. The
 * parameter list holds only the error description, and only when it is non-empty.
 */
using System.Collections.ObjectModel;
using Evvinor.Interface.Framework;

namespace Evvinor.Plugin.BATPlugin
{
    public class ResponseItem
    {
        private string _actionId;
        private string _elapsedTime;
        private string _errorMessage;
        private ObservableCollection<ParameterItem> _params = new ObservableCollection<ParameterItem>();

        public string ActionID
        {
            get { return _actionId; }
        }

        public string ElapsedTime
        {
            get { return _elapsedTime; }
        }

        public string ErrorMessage
        {
            get { return _errorMessage; }
        }

        public string HasParam
        {
            get { return (_params.Count > 0) ? "Yes" : "No"; }
        }

        public ObservableCollection<ParameterItem> Params
        {
            get { return _params; }
        }

        public ResponseItem(ActionResponse response)
        {
            _actionId = response.ActionID;
            _elapsedTime = response.ElapsedTime;
            // Enum ToString gives the member name, e.g. USER_CANCELED gives "USER_CANCELED"; a
            // value with no defined member gives its number.
            _errorMessage = response.Parameter.ErrorCode.ToString();

            // make a parameter list
            if (!string.IsNullOrEmpty(response.Parameter.ErrorDescription))
            {
                _params.Add(new ParameterItem("ErrorDescription", response.Parameter.ErrorDescription));
            }
        }
    }
}
