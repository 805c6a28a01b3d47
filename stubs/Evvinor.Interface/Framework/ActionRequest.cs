// Stand-in for the Evvinor host's interface: one action that a plug-in hands to the host.
namespace Evvinor.Interface.Framework
{
    public class ActionRequest
    {
        public ActionRequest(BATDestination destination, string actionID, BATAction action, RequestParameter parameter)
        {
            Destination = destination;
            ActionID = actionID;
            Action = action;
            Parameter = parameter;
        }

        public BATDestination Destination { get; }

        public string ActionID { get; }

        public BATAction Action { get; }

        public RequestParameter Parameter { get; }
    }
}
