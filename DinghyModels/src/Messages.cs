/*
 * Message is a struct holding an id, a header, a publish time and content; Messages wraps a list
 * of them as MessageItems.
 */
using System;
using System.Collections.Generic;


namespace Dinghy.Models
{
    public class Messages
    {
        public List<Message> MessageItems { get; set; }
    }

    public struct Message
    {
        public string MessageId { get; set; }

        public string Header { get; set; }

        public DateTime TimePublished { get; set; }

        public string Content { get; set; }
    }
}
