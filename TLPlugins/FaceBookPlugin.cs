/*
 * Feeds Facebook data into the launcher's data store. The launcher's arguments pick one kind of
 * data: events, friends, notification texts or notification counts. A load runs at start, on each
 * timer tick and on each "Refresh" message. Each load runs on a background thread that reuses or
 * creates a session on the static FacebookAPI client shared by every instance, then clears the
 * Store, writes one row per item and commits. A session that does not expire is cached in key.ini
 * and checked against the server before reuse, and the loginPending flag drops new loads while one
 * is running.
 */
using System;
using System.IO;
using System.Net;
using System.Net.NetworkInformation;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Reflection;
using System.Threading;
using System.Diagnostics;

using ThrottleLauncher.PluginFrameWork;

using Facebook.API;
using Facebook.Entity;

namespace TLPlugins
{
    public class FaceBookPlugin : DataSource
    {
        /// <summary>
        /// Minutes between automatic loads, read from "updatetime"; zero, a negative value or a
        /// value that fails to parse leaves the timer off.
        /// </summary>
        private int time = 0;
        private string authToken = null;
        /// <summary>
        /// Set by the worker thread once it starts signing in and cleared when it ends; LoadData
        /// returns at once while it is set, so overlapping ticks or refreshes are dropped rather
        /// than queued.
        /// </summary>
        private bool loginPending = false;
        /// <summary>
        /// When false, a load is skipped whenever NetworkAvailable reports no connection; when
        /// true, the load goes ahead and any network failure ends up in the worker's catch.
        /// </summary>
        private bool autoConnect = true;
        /// <summary>
        /// A Windows Forms timer raises Tick on the UI thread, which is why LoadData hands the slow
        /// network work to a separate thread.
        /// </summary>
        private System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();

        public FaceBookPlugin()
        {
        }
        
        //Funcion que dice si hay conexion a internet
        public static bool NetworkAvailable()
        {
            // Resolves the machine's own host name and looks only at the first address returned;
            // the result is true unless that address prints as 127.0.0.1.
            bool status = false;
            try
            {
                string localHost = Dns.GetHostName();
                IPHostEntry localEntry = Dns.GetHostEntry(localHost);
                string publicIP = localEntry.AddressList[0].ToString();

                status = publicIP != IPAddress.Parse("127.0.0.1").ToString();
            }
            catch
            {
                // Any failure, such as a resolution error or an empty address list, counts as no
                // connection.
                return false;
            }
            return status;
        }

        private enum Actions
        {
            Events,
            Friends,
            Info,
            FriendRequests,
            EventInvites,
            GroupInvites
        }
        private Actions action;
        /// <summary>
        /// Static, so every plugin instance shares one session, one key and one secret; the lock in
        /// LoadData serializes sign-in on this object.
        /// </summary>
        public static FacebookAPI fAPI = new FacebookAPI();

        public override void Init(Dictionary<string, string> arguments)
        {
            // Set on the shared client at each Init; a valid key.ini read later replaces Secret
            // with the stored value.
            fAPI.ApplicationKey = "YOUR_APPLICATION_KEY";
            fAPI.Secret = "YOUR_APPLICATION_SECRET";

            //Definimos el callback que se ejecutará cada vez que el frame reciba un mensaje
            MessageReceived += new RowPlugin.ThrottleMessage(FaceBookPlugin_MessageReceived);

            // Parsed ignoring case, so "friends" selects Actions.Friends; a missing "type" key or
            // an unknown name throws out of Init, because this line sits outside the try.
            action = (Actions)Enum.Parse(typeof(Actions), arguments["type"], true);

            try
            {
                // One try covers both settings, so a missing or bad "updatetime" also skips
                // reading "autoconnect", which then stays true.
                time = int.Parse(arguments["updatetime"]);
                if (time > 0)
                {
                    timer.Tick += new EventHandler(timer_Tick);
                    timer.Enabled = true;
                    // Converts minutes to milliseconds, for example 5 gives 5 * 1000 * 60 =
                    // 300000.
                    timer.Interval = time * 1000 * 60;
                }
                autoConnect = bool.Parse(arguments["autoconnect"]);
            }
            catch (Exception)
            {
            }

            // First load at start, before any tick or refresh message arrives.
            LoadData();

            Disposed += new EventHandler(FaceBookPlugin_Disposed);

        }

        void FaceBookPlugin_Disposed(object sender, EventArgs e)
        {
            // Stops further ticks once the plugin is disposed; a worker thread already running
            // still finishes.
            timer.Enabled = false;
        }

        /// <summary>
        /// Throws KeyNotFoundException if the message has no "parameters" entry; any value other
        /// than "Refresh" is ignored.
        /// </summary>
        void FaceBookPlugin_MessageReceived(Dictionary<string, string> arguments)
        {
            //Si recibimos el mensaje de Refresh, leemos los datos
            if (arguments["parameters"] == "Refresh")
            {
                LoadData();
            }
        }

        void timer_Tick(object sender, EventArgs e)
        {
            LoadData();
        }


        private void LoadData()
        {
            if (loginPending)
                return;


            Thread t = new Thread(() =>
                {
                    try
                    {
                        // This check runs before loginPending is set, so returning here leaves
                        // later loads free to start.
                        if (!autoConnect && !NetworkAvailable())
                            return;

                        loginPending = true;

                        //Comprobamos que no hemos hecho ya login
                        string loggedInUser = fAPI.SessionKey != null ? fAPI.GetLoggedInUser() : null;
                        // The session is shared: one load at a time signs in and writes key.ini.
                        lock (fAPI)
                        {
                        // A fresh sign-in is needed when there is no session key, when the server
                        // returns no user, or when it returns a user other than the stored UserId.
                        if (string.IsNullOrEmpty(loggedInUser) || loggedInUser != fAPI.UserId)
                        {
                            Debug.WriteLine("Starting Facebook connection");

                            //Buscamos el fichero con la información para la clave de acceso
                            string currentUserId = null;
                            // The key file lives next to the plugin assembly.
                            string dataFile = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "key.ini");
                            Debug.WriteLine("Searching for facebook settings file: " + dataFile);
                            bool createNewSession = true;
                            //Si no existe el fichero, tenemos que hacer el login
                            if (File.Exists(dataFile))
                            {
                                try
                                {
                                    Debug.WriteLine("File found");
                                    // The file holds four lines in the order AuthToken, Secret,
                                    // SessionKey, UserId, which must match the order the writer
                                    // below uses.
                                    StreamReader s = new StreamReader(dataFile);

                                    //Cargamos la información del fichero
                                    fAPI.AuthToken = s.ReadLine();
                                    fAPI.Secret = s.ReadLine();
                                    fAPI.SessionKey = s.ReadLine();
                                    currentUserId = s.ReadLine();
                                    fAPI.UserId = currentUserId;

                                    s.Close();

                                    //Comprobamos que podemos obtener el usuario con la sessionkey
                                    createNewSession = fAPI.GetLoggedInUser() != currentUserId;
                                }
                                catch (Exception)
                                {
                                    // An unreadable or rejected file is removed, and
                                    // createNewSession stays true, so the code below signs in and
                                    // can write a new one.
                                    File.Delete(dataFile);
                                }
                            }

                            if (createNewSession)
                            {
                                Debug.WriteLine("File not found");

                                //Nos conectamos con Facebook
                                fAPI.ConnectToFacebook();

                                Debug.WriteLine("User " + fAPI.UserId);
                                Debug.WriteLine("Connected succesfully");

                                // Only a session without expiry is written to disk, since an
                                // expiring one could not be reused on a later run.
                                if (!fAPI.SessionExpires)
                                {
                                    //Si no tiene caducidad la sessión, salvamos los datos de acceso en un fichero
                                    if (fAPI.AuthToken != authToken)
                                    {
                                        // Overwrites key.ini in the same four-line order that the
                                        // reader expects.
                                        StreamWriter sw = new StreamWriter(dataFile);
                                        sw.WriteLine(fAPI.AuthToken);
                                        sw.WriteLine(fAPI.Secret);
                                        sw.WriteLine(fAPI.SessionKey);
                                        sw.WriteLine(fAPI.UserId);
                                        sw.Close();
                                    }
                                }
                            }
                        }
                        }

                        // Clearing first removes rows from the previous load, so a shorter result
                        // leaves no stale rows behind; nothing is published until Commit.
                        Store.Clear();
                        switch (action)
                        {
                            case Actions.EventInvites:
                                {
                                    Notifications n = fAPI.GetNotifications();
                                    int Count = 0;
                                    // Each notification text becomes its own row, numbered from 0,
                                    // under the single column "Text".
                                    foreach (string s in n.EventInvites)
                                    {
                                        Store.Set(Count, "Text", s);
                                        Count++;
                                    }
                                }
                                break;

                            case Actions.Events:
                                {
                                    // One row per event, with dates stored as strings in the
                                    // default format of ToString.
                                    FacebookEvent[] Events = fAPI.GetEvents().ToArray();
                                    int Count = 0;
                                    foreach (FacebookEvent fe in Events)
                                    {
                                        Store.Set(Count, "Creator", fe.Creator);
                                        Store.Set(Count, "Description", fe.Description);
                                        Store.Set(Count, "EndDate", fe.EndDate.ToString());
                                        Store.Set(Count, "StartDate", fe.StartDate.ToString());
                                        Store.Set(Count, "Host", fe.Host);
                                        Store.Set(Count, "Location", fe.Location);
                                        Store.Set(Count, "Name", fe.Name);
                                        Count++;
                                    }                                    
                                }
                                break;

                            case Actions.FriendRequests:
                                {
                                    Notifications n = fAPI.GetNotifications();
                                    int Count = 0;
                                    foreach (string s in n.FriendRequests)
                                    {
                                        Store.Set(Count, "Text", s);
                                        Count++;
                                    }
                                }
                                break;

                            case Actions.Friends:
                                {
                                    User[] Users = fAPI.GetFriends().ToArray();
                                    int Count = 0;
                                    foreach (User u in Users)
                                    {
                                        Store.Set(Count, "AboutMe", u.AboutMe);
                                        Store.Set(Count, "Activities", u.Activities);
                                        Store.Set(Count, "Birthday", u.Birthday.ToString());
                                        Store.Set(Count, "Books", u.Books);
                                        // Locations are written as "City,Country", or as an empty
                                        // string when Facebook returns none.
                                        Store.Set(Count, "CurrentLocation", u.CurrentLocation == null ? "" : u.CurrentLocation.City + "," + u.CurrentLocation.Country);
                                        Store.Set(Count, "FirstName", u.FirstName);
                                        Store.Set(Count, "HometownLocation", u.HometownLocation == null ? "" : u.HometownLocation.City + "," + u.HometownLocation.Country);
                                        Store.Set(Count, "Interests", u.Interests);
                                        Store.Set(Count, "LastName", u.LastName);
                                        Store.Set(Count, "Movies", u.Movies);
                                        Store.Set(Count, "Music", u.Music);
                                        Store.Set(Count, "Name", u.Name);
                                        Store.Set(Count, "Quotes", u.Quotes);
                                        Store.Set(Count, "Religion", u.Religion);
                                        Store.Set(Count, "Sex", u.Sex.ToString());
                                        Store.Set(Count, "TVShows", u.TVShows);
                                        Store.Set(Count, "UserId", u.UserId);
                                        // The profile address is built by appending the friend's
                                        // UserId to a fixed mobile profile path.
                                        Store.Set(Count, "ProfileUrl", "http://m.facebook.com/profile.php?id=" + u.UserId);
                                        Count++;
                                    }                                    
                                }
                                break;

                            case Actions.GroupInvites:
                                {
                                    Notifications n = fAPI.GetNotifications();
                                    int Count = 0;
                                    foreach (string s in n.GroupInvites)
                                    {
                                        Store.Set(Count, "Text", s);
                                        Count++;
                                    }
                                }
                                break;

                            case Actions.Info:
                                {
                                    Notifications n = fAPI.GetNotifications();
                                    // Info writes a single row 0 that holds only counts, for
                                    // example three pending friend requests stores "3" under
                                    // FriendRequests.
                                    Store.Set(0, "EventInvites", Convert.ToString(n.EventInvites.Count));
                                    Store.Set(0, "FriendRequests", Convert.ToString(n.FriendRequests.Count));
                                    Store.Set(0, "GroupInvites", Convert.ToString(n.GroupInvites.Count));
                                    Store.Set(0, "UnreadMessageCount", Convert.ToString(n.UnreadMessageCount));
                                    Store.Set(0, "UnreadPokeCount", Convert.ToString(n.UnreadPokeCount));
                                }
                                break;
                        }

                        Debug.WriteLine("Commit data");

                        // Publishes the rows just written; an exception earlier in the load skips
                        // this call.
                        Store.Commit();

                    }
                    catch (Exception ex)
                    {
                        // Errors are only logged, so a failed load leaves the data store as it was
                        // before the load ran, or as it was after Store.Clear if the failure came
                        // during filling.
                        Debug.WriteLine(ex, "Error loading facebook info.");
                    }

                    // Placed after the catch so the flag is cleared whether the load succeeded or
                    // failed.
                    loginPending = false;
                });
            // A background thread does not keep the process alive at exit, and the lower priority
            // keeps network waits from competing with the UI.
            t.Priority = ThreadPriority.BelowNormal;
            t.IsBackground = true;
            t.Start();
        }

    }
}
