/*
 * Poll compares the current time, formatted, with the last text and calls OnChanged only when it
 * differs. For example, with "HH:mm" that happens on the first Poll after each minute turns.
 */
namespace ThrottleLibrary.Util
{
    /// <summary>
    /// Changes whenever the time, written with format, does.
    /// </summary>
    public class DateListener : Changeable
    {
        private string format;
        private string last;

        public DateListener(string format)
        {
            this.format = format;
            last = DateTimeExt.Now.ToString(format);
        }

        internal override void Poll()
        {
            string now = DateTimeExt.Now.ToString(format);
            if (now != last)
            {
                last = now;
                OnChanged();
            }
        }
    }
}
