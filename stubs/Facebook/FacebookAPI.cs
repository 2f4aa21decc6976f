// Stand-in for Facebook.API.FacebookAPI of the Facebook developer toolkit. The service is gone:
// the account is the file facebook.xml under the device root (TL_DEVICE_ROOT), read on each call:
// <facebook userid sessionkey unreadmessages unreadpokes> with <event name creator description
// host location start end/>, <friend userid firstname lastname name sex birthday city country
// hometowncity hometowncountry aboutme activities books interests movies music quotes religion
// tvshows/> (a friend without city has no location), and <eventinvite/>, <friendrequest/> and
// <groupinvite/> elements whose text is the notice. Sign-in is a plain stand-in: it takes the
// file's user and session key without asking.
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Xml;
using Facebook.Entity;

namespace Facebook.API
{
    public class FacebookAPI
    {
        public string ApplicationKey;
        public string Secret;
        public string SessionKey;
        public string UserId;
        public string AuthToken;

        public bool SessionExpires
        {
            get { return false; }
        }

        private static XmlElement Account()
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(Path.Combine(Environment.GetEnvironmentVariable("TL_DEVICE_ROOT") ?? "", "facebook.xml"));
            return doc.DocumentElement;
        }

        /// <summary>
        /// The user whose session this is, or "" when the session key is not the account's.
        /// </summary>
        public string GetLoggedInUser()
        {
            XmlElement account = Account();
            return SessionKey == account.GetAttribute("sessionkey") ? account.GetAttribute("userid") : "";
        }

        public void ConnectToFacebook()
        {
            XmlElement account = Account();
            UserId = account.GetAttribute("userid");
            SessionKey = account.GetAttribute("sessionkey");
            AuthToken = Guid.NewGuid().ToString("N");
        }

        public Notifications GetNotifications()
        {
            XmlElement account = Account();
            Notifications n = new Notifications();
            n.UnreadMessageCount = int.Parse("0" + account.GetAttribute("unreadmessages"));
            n.UnreadPokeCount = int.Parse("0" + account.GetAttribute("unreadpokes"));
            foreach (XmlElement e in account.SelectNodes("eventinvite")) n.EventInvites.Add(e.InnerText);
            foreach (XmlElement e in account.SelectNodes("friendrequest")) n.FriendRequests.Add(e.InnerText);
            foreach (XmlElement e in account.SelectNodes("groupinvite")) n.GroupInvites.Add(e.InnerText);
            return n;
        }

        public Collection<FacebookEvent> GetEvents()
        {
            Collection<FacebookEvent> events = new Collection<FacebookEvent>();
            foreach (XmlElement e in Account().SelectNodes("event"))
            {
                FacebookEvent fe = new FacebookEvent();
                fe.Name = e.GetAttribute("name");
                fe.Creator = e.GetAttribute("creator");
                fe.Description = e.GetAttribute("description");
                fe.Host = e.GetAttribute("host");
                fe.Location = e.GetAttribute("location");
                fe.StartDate = DateTime.Parse(e.GetAttribute("start"), CultureInfo.InvariantCulture);
                fe.EndDate = DateTime.Parse(e.GetAttribute("end"), CultureInfo.InvariantCulture);
                events.Add(fe);
            }
            return events;
        }

        public Collection<User> GetFriends()
        {
            Collection<User> friends = new Collection<User>();
            foreach (XmlElement e in Account().SelectNodes("friend"))
            {
                User u = new User();
                u.UserId = e.GetAttribute("userid");
                u.FirstName = e.GetAttribute("firstname");
                u.LastName = e.GetAttribute("lastname");
                u.Name = e.GetAttribute("name");
                u.Sex = e.GetAttribute("sex").Length == 0 ? Gender.Unknown : (Gender)Enum.Parse(typeof(Gender), e.GetAttribute("sex"), true);
                if (e.GetAttribute("birthday").Length > 0) u.Birthday = DateTime.Parse(e.GetAttribute("birthday"), CultureInfo.InvariantCulture);
                if (e.GetAttribute("city").Length > 0) u.CurrentLocation = new Location(e.GetAttribute("city"), e.GetAttribute("country"));
                if (e.GetAttribute("hometowncity").Length > 0) u.HometownLocation = new Location(e.GetAttribute("hometowncity"), e.GetAttribute("hometowncountry"));
                u.AboutMe = e.GetAttribute("aboutme");
                u.Activities = e.GetAttribute("activities");
                u.Books = e.GetAttribute("books");
                u.Interests = e.GetAttribute("interests");
                u.Movies = e.GetAttribute("movies");
                u.Music = e.GetAttribute("music");
                u.Quotes = e.GetAttribute("quotes");
                u.Religion = e.GetAttribute("religion");
                u.TVShows = e.GetAttribute("tvshows");
                friends.Add(u);
            }
            return friends;
        }
    }
}
