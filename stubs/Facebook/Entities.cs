// Stand-in for the Facebook.Entity types of the Facebook developer toolkit that the plugin reads:
// notices, events, users and their locations.
using System;
using System.Collections.ObjectModel;

namespace Facebook.Entity
{
    public class Notifications
    {
        public Collection<string> EventInvites = new Collection<string>();
        public Collection<string> FriendRequests = new Collection<string>();
        public Collection<string> GroupInvites = new Collection<string>();
        public int UnreadMessageCount;
        public int UnreadPokeCount;
    }

    public class FacebookEvent
    {
        public string Name, Creator, Description, Host, Location;
        public DateTime StartDate, EndDate;
    }

    public enum Gender { Unknown, Male, Female }

    public class Location
    {
        public string City, Country;

        public Location(string city, string country)
        {
            City = city;
            Country = country;
        }
    }

    public class User
    {
        public string UserId, FirstName, LastName, Name, AboutMe, Activities, Books, Interests, Movies, Music, Quotes, Religion, TVShows;
        public Gender Sex;
        public DateTime? Birthday;
        public Location CurrentLocation, HometownLocation;
    }
}
