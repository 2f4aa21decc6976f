using System.Collections.Generic;

namespace ThrottleLibrary.Util
{
    /// <summary>
    /// Named values set while the launcher runs, shown in theme texts as #$name#. A name comes to
    /// exist when a text refers to it or something sets it.
    /// </summary>
    public static class Variables
    {
        public class Variable : Changeable
        {
            private string value = "";

            public string Value
            {
                get { return value; }
                set
                {
                    if (this.value != value)
                    {
                        this.value = value;
                        OnChanged();
                    }
                }
            }
        }

        private static Dictionary<string, Variable> variables = new Dictionary<string, Variable>();

        public static bool Exists(string name)
        {
            lock (variables)
                return variables.ContainsKey(name);
        }

        /// <summary>
        /// The variable of a name, made with an empty value if it does not exist.
        /// </summary>
        public static Variable Get(string name)
        {
            lock (variables)
            {
                Variable v;
                if (!variables.TryGetValue(name, out v))
                {
                    v = new Variable();
                    variables[name] = v;
                }
                return v;
            }
        }

        /// <summary>
        /// Raises the variable's change for whoever shows it.
        /// </summary>
        public static void Set(string name, string value)
        {
            Get(name).Value = value ?? "";
        }
    }
}
