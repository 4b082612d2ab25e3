/*
 * Plain holder of one month's money and capacity totals; FormatMonth renders Month as a four-digit
 * year, a dash and a two-digit month.
 */
using System;

namespace AutoBuddy.Models
{
    public class MonthModel
    {
        public DateTime Month { get; set; }

        public String FormatMonth
        {
            get
            {
                return Month.ToString("yyyy-MM");
            }
        }

        public float Money { get; set; }

        public float Capacity { get; set; }
    }
}
