/*
 * LINQ to SQL entity for one refuelling: the owning car by CarId, the mileage, a PriceId, the
 * money spent, the litres taken, a Topup flag and the date. Non-unique indexes on Date and CarId
 * support listing a car's refuels by time. Mapped setters raise Changing before the write and
 * Changed after it, and only when the value differs. EditBtn is an unmapped UI flag, and
 * FormatView builds a one-line summary for display.
 */
using System;
using System.Data.Linq.Mapping;
using Microsoft.Phone.Data.Linq.Mapping;
using System.Data.Linq;

namespace AutoBuddy.Models
{
    [IndexAttribute(Columns = "Date", IsUnique = false, Name = "Refuel_Date")]
    [IndexAttribute(Columns = "CarId", IsUnique = false, Name = "Refuel_Car")]
    [Table]
    public class RefuelModel : INotifyPropertyBase
    {
        /// <summary>
        /// Version column that LINQ to SQL checks for optimistic concurrency.
        /// </summary>
        [Column(IsVersion = true)]
        private Binary version;

        private int _id;

        /// <summary>
        /// Matches CarModel.Id by value; no association attribute enforces the link.
        /// </summary>
        private int _carId;

        private int _mileage;

        /// <summary>
        /// Refers to a PriceModel Id by value only.
        /// </summary>
        private int _priceId;

        // 加油花费
        private float _spend;

        // 加油容量
        private float _capacity;

        private bool _topup;

        private DateTime _date;

        private bool _editBtn;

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
        public int CarId
        {
            get
            {
                return _carId;
            }
            set
            {
                if (_carId != value)
                {
                    NotifyPropertyChanging("CarId");
                    _carId = value;
                    NotifyPropertyChanged("CarId");
                }
            }
        }

        [Column]
        public int Mileage
        {
            get
            {
                return _mileage;
            }
            set
            {
                if (_mileage != value)
                {
                    NotifyPropertyChanging("Mileage");
                    _mileage = value;
                    NotifyPropertyChanged("Mileage");
                }
            }
        }

        [Column]
        public int PriceId
        {
            get
            {
                return _priceId;
            }
            set
            {
                if (_priceId != value)
                {
                    NotifyPropertyChanging("PriceId");
                    _priceId = value;
                    NotifyPropertyChanged("PriceId");
                }
            }
        }

        [Column]
        public float Spend
        {
            get
            {
                return _spend;
            }
            set
            {
                // Float equality is exact here, so 10.0f and 10.00001f count as different values.
                if (_spend != value)
                {
                    NotifyPropertyChanging("Spend");
                    _spend = value;
                    NotifyPropertyChanged("Spend");
                }
            }
        }

        [Column]
        public float Capacity
        {
            get
            {
                return _capacity;
            }
            set
            {
                if (_capacity != value)
                {
                    NotifyPropertyChanging("Capacity");
                    _capacity = value;
                    NotifyPropertyChanged("Capacity");
                }
            }
        }

        [Column]
        public bool Topup
        {
            get
            {
                return _topup;
            }
            set
            {
                if (_topup != value)
                {
                    NotifyPropertyChanging("Topup");
                    _topup = value;
                    NotifyPropertyChanged("Topup");
                }
            }
        }

        /// <summary>
        /// DateTime equality compares ticks, so a change in time of day alone raises notifications.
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

        /// <summary>
        /// This property has no Column attribute, so the flag lives only in memory and fires only
        /// PropertyChanged.
        /// </summary>
        public bool EditBtn
        {
            get
            {
                return _editBtn;
            }
            set
            {
                if (_editBtn != value)
                {
                    _editBtn = value;
                    NotifyPropertyChanged("EditBtn");
                }
            }
        }

        public string FormatView
        {
            get
            {
                // An unsaved row keeps the default Id of 0 until the insert fills it through
                // AutoSync, so such a row shows as an empty string.
                if (this.Id == 0)
                {
                    return String.Empty;
                }
                // For example, Mileage 12000, Spend 300 and Capacity 40 give the date, then
                // 12000公里加油300元，40升; the date uses the current culture's short date form.
                return String.Format("{0}，{1}公里加油{2}元，{3}升",this.Date.ToShortDateString(),this.Mileage,this.Spend, this.Capacity);
            }
        }
    }
}
