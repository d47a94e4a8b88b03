/*
 * Event arguments that carry one boolean, set in the constructor and still settable afterwards.
 */
using System;

namespace Dinghy.Events
{
    public class ToggleView:EventArgs
    {
        public bool Value { get; set; }
        public ToggleView(bool value)
        {
            Value = value;
        }
    }
}
