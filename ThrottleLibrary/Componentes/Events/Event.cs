/*
 * Builds a macro's event list from its XML: GetEvents turns each event child into an EventNames
 * value, gathers its action children and adds the event to one EventWrapper, which is later raised
 * by name. The other public constructor makes a one-action click event in code and registers it
 * itself.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using ThrottleLibrary.Util;

namespace ThrottleLibrary.Componentes.Events
{
    /// <summary>
    /// The actions a macro runs when one thing happens to it.
    /// </summary>
    public class Event
    {
        public enum EventNames
        {
            Initing,
            OnClick,
            OnMouseDown,
            OnMouseUp,
            OnMouseMove,
            OnSwipeLeft,
            OnSwipeRight,
            OnSwipeUp,
            OnSwipeDown,
            MouseDown,
            MouseUp,
            Show,
            Invalidate,
            TextChanged
        }

        private EventNames name;
        internal List<Action> Actions = new List<Action>();

        public EventNames Name { get { return name; } }

        /// <summary>
        /// Only GetEvents uses this; the event starts empty and gets its actions once its name has
        /// parsed.
        /// </summary>
        private Event(EventNames name)
        {
            this.name = name;
        }

        /// <summary>
        /// A click that runs the action, added to the events of w.
        /// </summary>
        public Event(Action a, EventWrapper w)
        {
            name = EventNames.OnClick;
            Actions.Add(a);
            // Name must already be OnClick here, because the wrapper's Add reads it to set
            // Clickable.
            w.Add(this);
        }

        /// <summary>
        /// The events of a macro's element: its &lt;event type="..."&gt; children, each with
        /// &lt;action execute="..." parameters="..."/&gt; children. Type "Click" is OnClick.
        /// </summary>
        public static EventWrapper GetEvents(XmlNode node, ListenerPool pool)
        {
            EventWrapper events = new EventWrapper();
            // A null node yields an empty wrapper rather than an exception.
            if (node == null) return events;
            foreach (XmlNode child in node.ChildNodes)
            {
                if (child.Name != "event" || child.Attributes["type"] == null) continue;
                string type = Config.Solve(child.Attributes["type"].Value);
                Event e;
                try
                {
                    // Any casing of "click" maps to OnClick; other names parse ignoring case, so
                    // "onswipeleft" gives OnSwipeLeft.
                    e = new Event(type.ToLower() == "click" ? EventNames.OnClick : (EventNames)Enum.Parse(typeof(EventNames), type, true));
                }
                catch (ArgumentException)
                {
                    // Enum.Parse throws ArgumentException for an unknown name; that event and its
                    // actions are dropped while the other events still load.
                    System.Diagnostics.Debug.WriteLine("Unknown event " + type);
                    continue;
                }
                foreach (XmlNode a in child.ChildNodes)
                {
                    if (a.Name != "action" || a.Attributes["execute"] == null) continue;
                    string parameters = a.Attributes["parameters"] == null ? "" : a.Attributes["parameters"].Value;
                    e.Actions.Add(new Action(Config.Solve(a.Attributes["execute"].Value), Config.Solve(parameters)));
                }
                // An event with no actions is still added, and an empty OnClick event still makes
                // the wrapper Clickable.
                events.Add(e);
            }
            return events;
        }
    }
}
