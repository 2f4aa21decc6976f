/*
 * Builds a theme with one TLPlugins.FaceBookPlugin element for each plugin type, opens it in the
 * launcher and checks the cells each type exposes through Value paths such as "Friends.0.Name".
 * The constructor writes config.xml under Root before opening it, so every test starts on a
 * freshly shown form, and Dispose closes that form. The second test edits facebook.xml under Root,
 * runs each plugin's Refresh action and waits for the new values.
 */
using System;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using ThrottleLibrary.Util;
using Xunit;
using Action = ThrottleLibrary.Componentes.Events.Action;

namespace Tests.Launcher
{
    /// <summary>
    /// The Facebook plugin, one of each type, on the stand-in account of the device's facebook.xml.
    /// </summary>
    public class FacebookTests : DeviceTest, IDisposable
    {
        Form form;

        public FacebookTests()
        {
            // Every plugin element shares these path and class attributes. Only the name and the
            // type param differ, so each plugin is named after its type, and that name is the
            // prefix of the Value paths below.
            string plugin = "path=\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "plugins/TLPlugins/TLPlugins.dll") + "\" class=\"TLPlugins.FaceBookPlugin\"";
            string theme = Path.Combine(Root, "Social");
            Directory.CreateDirectory(theme);
            string page = "";
            // Concatenates six elements. For example, "Info" yields a plugin named Info whose type
            // param is also "Info".
            foreach (string type in new[] { "Events", "Friends", "Info", "FriendRequests", "EventInvites", "GroupInvites" })
                page += "<plugin name=\"" + type + "\" " + plugin + "><param name=\"type\" value=\"" + type + "\" /></plugin>";
            File.WriteAllText(Path.Combine(theme, "config.xml"), "<theme><configuration name=\"Social\"><page name=\"P\">" + page + "</page></configuration></theme>");
            // The form opens on the folder written above, so it loads the config.xml just built.
            form = ThrottleLauncher.Program.Open(theme, "");
            form.Show();
        }

        public void Dispose()
        {
            form.Dispose();
        }

        [Fact]
        public void EachTypeShowsItsRows()
        {
            // Pumps until four of the counts match before reading single cells. FriendRequests and
            // EventInvites are only checked afterwards, through their first row.
            Pump(delegate { return Value("Events.Count") == "2" && Value("Friends.Count") == "2" && Value("Info.Count") == "1" && Value("GroupInvites.Count") == "2"; });
            Assert.Equal("Winter party", Value("Events.0.Name"));
            Assert.Equal("Town hall", Value("Events.0.Location"));
            Assert.Equal("Ana Vale", Value("Friends.0.Name"));
            Assert.Equal("Madrid,Spain", Value("Friends.0.CurrentLocation"));
            Assert.Equal("Female", Value("Friends.0.Sex"));
            Assert.Equal("3", Value("Info.0.UnreadMessageCount"));
            Assert.Equal("1", Value("Info.0.FriendRequests"));
            Assert.Equal("2", Value("Info.0.GroupInvites"));
            Assert.Equal("Dora Vale", Value("FriendRequests.0.Text"));
            Assert.Equal("Book club", Value("EventInvites.0.Text"));
            Assert.Equal("Night photographers", Value("GroupInvites.1.Text"));
        }

        [Fact]
        public void RefreshShowsChangesAndAFriendWithoutLocationDoesNotStopTheList()
        {
            Pump(delegate { return Value("Friends.Count") == "2"; });
            // Bruno has no location: the list goes on past him.
            Assert.Equal("", Value("Friends.1.CurrentLocation"));
            Assert.Equal("Bruno Lis", Value("Friends.1.Name"));
            string account = Path.Combine(Root, "facebook.xml");
            // Makes three textual edits to the account file: a city, the unread message count and
            // the removal of one group invite. This gives Friends, Info and GroupInvites each a
            // visible change after its refresh.
            File.WriteAllText(account, File.ReadAllText(account).Replace("city=\"Madrid\"", "city=\"Lisbon\"").Replace("unreadmessages=\"3\"", "unreadmessages=\"7\"").Replace("<groupinvite>Cyclists of the city</groupinvite>", ""));
            // Each action is addressed as "<plugin name>:<message>" to the :Plugin target. Run
            // returns true when the named plugin exists.
            Assert.True(new Action(":Plugin", "Friends:Refresh").Run(null));
            Assert.True(new Action(":Plugin", "Info:Refresh").Run(null));
            Assert.True(new Action(":Plugin", "GroupInvites:Refresh").Run(null));
            Pump(delegate { return Value("Friends.0.CurrentLocation") == "Lisbon,Spain" && Value("Info.0.UnreadMessageCount") == "7" && Value("GroupInvites.Count") == "1"; });
            Assert.Equal("Lisbon,Spain", Value("Friends.0.CurrentLocation"));
            Assert.Equal("7", Value("Info.0.UnreadMessageCount"));
            // A shorter list shows only its rows.
            Assert.Equal("1", Value("GroupInvites.Count"));
            // Row 1 existed before the refresh. Afterwards it reads empty instead of keeping its
            // old text.
            Assert.Equal("", Value("GroupInvites.1.Text"));
        }
    }
}
