/*
 * Carries a dated, titled message together with a list of energy categories giving the usage for
 * each category.
 */
using System;
using System.Collections.Generic;

namespace Dinghy.Models
{
    public class Breakdown
    {
        public DateTime DateTime { get; set; }
        public string Message { get; set; }
        public string Title { get; set; }
        public List<EnergyCategory> Values { get; set; }
    }
}
