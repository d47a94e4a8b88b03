/*
 * Event arguments that carry one integer, set in the constructor and still settable afterwards.
 */
using System;

namespace Dinghy.Events
{
    public class PickerIndexChange : EventArgs
    {
        public int Value { get; set; }

        public PickerIndexChange(int val)
        {
            Value = val;
        }
    }
}
