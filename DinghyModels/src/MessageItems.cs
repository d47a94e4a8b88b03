/*
 * Wraps a list of Message values under the name Items.
 */
using System.Collections.Generic;

namespace Dinghy.Models
{
    public class MessageItems
    {
        public List<Message> Items { get; set; }
    }
}
