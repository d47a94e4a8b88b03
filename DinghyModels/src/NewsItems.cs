/*
 * NewsObject is a struct describing one news entry with an id, header, image string, publish time,
 * content and web link; NewsItems wraps a list of them.
 */
using System;
using System.Collections.Generic;

namespace Dinghy.Models
{
    public class NewsItems
    {
        public List<NewsObject> Items { get; set; }
    }

    public struct NewsObject
    {
        public string NewsId { get; set; }

        public string Header { get; set; }

        public string Img { get; set; }

        public DateTime TimePublished { get; set; }

        public string Content { get; set; }

        public string WebSiteLink { get; set; }
    }
}
