/*
 * LINQ to SQL entity for a fuel price row: a price, a FuleType value and a date, with a
 * database-generated Id. A non-unique index on Fuletype speeds lookups by type and lets many rows
 * share one type. Each setter skips the write when the value is unchanged; otherwise it raises
 * Changing, stores the value and then raises Changed, which is how the DataContext tracks the
 * edit.
 */
using System;
using System.Data.Linq.Mapping;
using Microsoft.Phone.Data.Linq.Mapping;
using System.Data.Linq;

namespace AutoBuddy.Models
{
    [Table]
    [IndexAttribute(Columns = "Fuletype", IsUnique = false, Name = "Price_Fuletype")]
    public class PriceModel : INotifyPropertyBase
    {
        /// <summary>
        /// Row version that LINQ to SQL uses to detect conflicting updates.
        /// </summary>
        [Column(IsVersion = true)]
        private Binary version;

        private int _id;

        private float _price;
        private FuleType _fuletype;
        private DateTime _date;

        //表主键列，自动增量
        [Column(IsPrimaryKey = true, IsDbGenerated = true, DbType = "INT NOT NULL Identity", CanBeNull = false, AutoSync = AutoSync.OnInsert)]
        public int Id
        {
            get
            {
                return _id;
            }
            set
            {
                if (_id != value)
                {
                    NotifyPropertyChanging("Id");
                    _id = value;
                    NotifyPropertyChanged("Id");
                }
            }
        }

        [Column]
        public float Price
        {
            get
            {
                return _price;
            }
            set
            {
                // The comparison is exact, so a value that differs only by a rounding error still
                // counts as a change.
                if (_price != value)
                {
                    NotifyPropertyChanging("Price");
                    _price = value;
                    NotifyPropertyChanged("Price");
                }
            }
        }

        [Column]
        public FuleType Fuletype
        {
            get
            {
                return _fuletype;
            }
            set
            {
                if (_fuletype != value)
                {
                    NotifyPropertyChanging("Fuletype");
                    _fuletype = value;
                    NotifyPropertyChanged("Fuletype");
                }
            }
        }

        /// <summary>
        /// DateTime equality compares ticks, so a difference in time of day alone triggers the
        /// notifications.
        /// </summary>
        [Column]
        public DateTime Date
        {
            get
            {
                return _date;
            }
            set
            {
                if (_date != value)
                {
                    NotifyPropertyChanging("Date");
                    _date = value;
                    NotifyPropertyChanged("Date");
                }
            }
        }
    }
}
