/*
 * Plain data for one news item, with no parsing or behaviour of its own.
 */
namespace HuntercoinNetGame.Entity
{
    using System;

    public class News
    {
        public DateTime date;
        public int id;
        public string title;
        public string text;
        public string createdBy;
        public string url;
    }
}
