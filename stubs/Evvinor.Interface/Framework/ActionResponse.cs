// Stand-in for the Evvinor host's interface: the host's answer to an ActionRequest.
namespace Evvinor.Interface.Framework
{
    public class ActionResponse
    {
        public ActionResponse(string actionID, BATErrorCode errorCode)
        {
            ActionID = actionID;
            Parameter.ErrorCode = errorCode;
        }

        public string ActionID { get; }

        public string ElapsedTime { get; set; }

        public ResponseParameter Parameter { get; } = new ResponseParameter();
    }

    public class ResponseParameter
    {
        public BATErrorCode ErrorCode { get; set; }

        public string ErrorDescription { get; set; }

        public int ValidFileCount { get; set; }

        public long TotalValidFileSize { get; set; }
    }
}
