/*
 * Collects key/value pairs in the order added and joins them into a query string such as a=1&b=2,
 * writing keys and values exactly as given.
 */
using System.Collections.Generic;

namespace SimpleJSON
{
    public class JSONStr
    {
        internal List<KeyValuePair<string, string>> Pairs = new List<KeyValuePair<string, string>>();

        public void Add(string key, string value)
        {
            Pairs.Add(new KeyValuePair<string, string>(key, value));
        }

        public string ToUrlPar()
        {
            List<string> par = new List<string>();
            foreach (KeyValuePair<string, string> pair in Pairs)
            {
                par.Add(pair.Key + "=" + pair.Value);
            }
            return string.Join("&", par);
        }
    }
}
