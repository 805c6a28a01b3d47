/*
 * Read-only name/value pair listed under a request or response row; both strings are fixed by the
 * constructor.
 */
namespace Evvinor.Plugin.BATPlugin
{
    public class ParameterItem
    {
        private string _parameter = string.Empty;
        private string _value = string.Empty;

        public string Parameter
        {
            get { return _parameter; }
        }

        public string Value
        {
            get { return _value; }
        }

        public ParameterItem(string parameter, string value)
        {
            _parameter = parameter;
            _value = value;
        }
    }
}
