using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace ThrottleLibrary.Util
{
    /// <summary>
    /// Puts the runtime values, #$name#, into attribute text.
    /// </summary>
    public static class StateHelper
    {
        private static Regex token = new Regex("#\\$([^#]+)#");

        public static string ReplaceSpecial(this string s)
        {
            List<Changeable> changes;
            return ReplaceSpecial(s, out changes, null);
        }

        /// <summary>
        /// Also gives the values the text depends on, registered in pool, so that the text can be
        /// worked out again when one of them changes.
        /// </summary>
        public static string ReplaceSpecial(this string s, out List<Changeable> changes, ListenerPool pool)
        {
            List<Changeable> found = new List<Changeable>();
            string result = token.Replace(s, delegate(Match m)
            {
                Variables.Variable v = Variables.Get(m.Groups[1].Value);
                if (!found.Contains(v))
                {
                    found.Add(v);
                    v.RegisterUpdate(pool);
                }
                return v.Value;
            });
            changes = found;
            return result;
        }
    }
}
