using System;
using System.Collections.Generic;

namespace ThrottleLibrary.Util
{
    /// <summary>
    /// Translations of the texts that themes and widgets mark with #L:text#. A text that has no
    /// translation stands for itself.
    /// </summary>
    public static class MultiHandler
    {
        private static Dictionary<string, string> texts = new Dictionary<string, string>()
        {
            { "_ContactActions", "Actions" }
        };

        public static string Get(string key)
        {
            string text;
            return texts.TryGetValue(key, out text) ? text : key;
        }
    }
}
