/*
 * Event arguments that carry one string, fixed at construction and read-only.
 */
using System;

namespace Dinghy.Events
{
    public class StringEvent : EventArgs
    {
        public StringEvent(string str)
        {
            String = str;
        }

        public string String { get; }
    }
}
