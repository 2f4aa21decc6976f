using System;
using System.Collections.Generic;

namespace ThrottleLibrary.Componentes.Events
{
    /// <summary>
    /// The events of a macro, by name.
    /// </summary>
    public class EventWrapper : IDisposable
    {
        private List<Event> events = new List<Event>();
        private bool clickable;

        /// <summary>
        /// True when a click of the macro runs something.
        /// </summary>
        public bool Clickable
        {
            get { return clickable; }
            set { clickable = value; }
        }

        internal void Add(Event e)
        {
            events.Add(e);
            if (e.Name == Event.EventNames.OnClick) clickable = true;
        }

        public bool ContainsEvent(Event.EventNames name)
        {
            foreach (Event e in events)
                if (e.Name == name) return true;
            return false;
        }

        public bool RaiseEvent(Event.EventNames name, object sender)
        {
            return RaiseEvent(name, sender, null);
        }

        /// <summary>
        /// Runs the actions of every event of the name; the tag's values take the place of their
        /// #$key# in the parameters. Returns whether anything ran.
        /// </summary>
        public bool RaiseEvent(Event.EventNames name, object sender, Dictionary<string, string> tag)
        {
            bool ran = false;
            foreach (Event e in events.ToArray())
            {
                if (e.Name != name) continue;
                foreach (Action a in e.Actions)
                    ran |= a.Run(tag);
            }
            return ran;
        }

        public void Dispose()
        {
            events.Clear();
        }
    }
}
