using System;
using Dinghy.Common;
using Dinghy.Models;
using Dinghy.Resx;
using Xamarin.Forms;

namespace Dinghy.Helpers
{
    public static class ComparisonHelper
    {
        /// <summary>
        /// The first two characters of PercentileFrom are skipped before parsing, e.g. "XX65" reads
        /// as 65 and gives smiley 4. A failed parse leaves 0, giving smiley 1; only a negative
        /// parsed value reaches the smiley 3 fallback. PercentileTo does not affect the result.
        /// </summary>
        public static string GetSmileyIcon(ComparisonObject comparison)
        {
            var percentileFrom = 0;
            var percentileTo = 0;
            Int32.TryParse(comparison.PercentileFrom.Substring(2), out percentileFrom);
            Int32.TryParse(comparison.PercentileTo.Substring(2), out percentileTo);

            if (percentileFrom >= 80)
            {
                return "icn_smiley_5.png";
            }
            if (percentileFrom >= 60)
            {
                return "icn_smiley_4.png";
            }
            if (percentileFrom >= 40)
            {
                return "icn_smiley_3.png";
            }
            if (percentileFrom >= 20)
            {
                return "icn_smiley_2.png";
            }
            if (percentileFrom >= 0)
            {
                return "icn_smiley_1.png";
            }

            return "icn_smiley_3.png";
        }



        /// <summary>
        /// Any icon name other than smiley 1 to 4, including smiley 5, gets PraiseText5.
        /// </summary>
        public static string GetPraiseText(string smileyIcon)
        {
            if (smileyIcon.Equals("icn_smiley_1.png"))
            {
                return AppResources.PraiseText1;
            }
            if (smileyIcon.Equals("icn_smiley_2.png"))
            {
                return AppResources.PraiseText2;
            }
            if(smileyIcon.Equals("icn_smiley_3.png"))
            {
                return AppResources.PraiseText3;
            }
            if (smileyIcon.Equals("icn_smiley_4.png"))
            {
                return AppResources.PraiseText4;
            }
 
            return AppResources.PraiseText5;
        }

    }
}
