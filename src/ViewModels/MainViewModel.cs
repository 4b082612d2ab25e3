/*
 * Holds the main screen's state for one car. Setting CurrentCar reloads that car's refuels newest
 * first, which sets LastRefuel, the totals, the averages and the fuel type with its latest price.
 * InsertRefule stores a price row only when the price changed, then a refuel row, and reloads the
 * list the same way. CalculateChart groups the loaded refuels by calendar month. Every setter
 * raises PropertyChanged through ViewModelBase.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using AutoBuddy.Models;

namespace AutoBuddy.ViewModels
{
    public class MainViewModel : ViewModelBase
    {
        private ObservableCollection<CarModel> _carList;
        private ObservableCollection<RefuelModel> _refuelList;
        private ObservableCollection<FuleTypeClass> _fuletypeList;
        private ObservableCollection<MonthModel> _monthChart;
        private FuleTypeClass _currentFuleType;
        private RefuelModel _lastRefuel;
        private PriceModel _lastPrice;
        private CarModel _currentCar;
        private Single _totalOil;
        private Single _averageOil;
        private Single _averagePrice;
        private Database dbConn;

        /// <summary>
        /// A carId above zero selects that car; otherwise, or when no car has that Id, the fallback
        /// below is used.
        /// </summary>
        public MainViewModel(int carId)
        {
            dbConn = new Database(Database.ConnectionString);
            _refuelList = new ObservableCollection<RefuelModel>();
            _monthChart = new ObservableCollection<MonthModel>();
            _lastRefuel = null;
            _currentCar = null;
            _lastPrice = null;
            this.FuleTypeList = FuleTypeHelper.GetList();
            // Setting the field directly skips the setter's price lookup, so LastPrice stays null
            // until a fuel type is assigned through the property.
            _currentFuleType = this.FuleTypeList[2];
            this.CarList = new ObservableCollection<CarModel>(dbConn.Cars);
            if (carId > 0)
            {
                CurrentCar = dbConn.Cars.Where(c => c.Id == carId).FirstOrDefault();
                if (CurrentCar != null) { return; }
            }

            // Ordering a bool descending puts cars with IsDefault true first. With no cars this is
            // null, which the CurrentCar setter ignores.
            CurrentCar = dbConn.Cars.OrderByDescending(c => c.IsDefault).FirstOrDefault();
        }

        #region Properties

        public RefuelModel LastRefuel
        {
            get
            {
                return _lastRefuel;
            }
            set
            {
                _lastRefuel = value;
                NotifyPropertyChanged("LastRefuel");
            }
        }

        public Single AveragePrice
        {
            get
            {
                return _averagePrice;
            }
            set
            {
                _averagePrice = value;
                NotifyPropertyChanged("AveragePrice");
            }
        }

        public Single AverageOil
        {
            get
            {
                return _averageOil;
            }
            set
            {
                _averageOil = value;
                NotifyPropertyChanged("AverageOil");
            }
        }

        public Single TotalOil
        {
            get
            {
                return _totalOil;
            }
            set
            {
                _totalOil = value;
                NotifyPropertyChanged("TotalOil");
            }
        }

        /// <summary>
        /// A reading must be strictly greater than the latest refuel's. With no car set any value
        /// passes, and the empty-list placeholder's Mileage of -1 accepts 0 and up.
        /// </summary>
        public bool IsValidMileage(int mileage)
        {
            return (_lastRefuel == null ? true : mileage > _lastRefuel.Mileage);
        }

        public PriceModel LastPrice
        {
            get
            {
                return _lastPrice;
            }
            set
            {
                _lastPrice = value;
                NotifyPropertyChanged("LastPrice");
            }
        }

        public ObservableCollection<RefuelModel> RefuelList
        {
            get
            {
                return _refuelList;
            }
            set
            {
                _refuelList = value;
                // Index 0 is the latest refuel because callers sort by date, then Id, descending.
                if (_refuelList.Count > 0)
                {
                    LastRefuel = _refuelList[0];
                }
                else
                {
                    // Placeholder for a car with no refuels; its Id of 0 tells the CurrentCar
                    // setter there is no price to look up.
                    LastRefuel = new RefuelModel() { Id = 0, Date = new DateTime(1900, 1, 1), Mileage = -1 };
                }

                TotalOil = _refuelList.Sum(c => c.Capacity);
                // Both averages divide by the latest refuel's mileage, e.g. total capacity 40 at
                // mileage 800 gives AverageOil 5, and 80 spent gives AveragePrice 0.1.
                AverageOil = (Single)Math.Round((TotalOil / LastRefuel.Mileage) * 100, 2);
                AveragePrice = (Single)Math.Round(_refuelList.Sum(c => c.Spend) / LastRefuel.Mileage, 2);
                NotifyPropertyChanged("RefuelList");
            }
        }

        public ObservableCollection<CarModel> CarList
        {
            get
            {
                return _carList;
            }
            set
            {
                _carList = value;
                NotifyPropertyChanged("CarList");
            }
        }

        public ObservableCollection<FuleTypeClass> FuleTypeList
        {
            get
            {
                return _fuletypeList;
            }
            set
            {
                _fuletypeList = value;
                NotifyPropertyChanged("FuleTypeList");
            }
        }

        public FuleTypeClass CurrentFuleType
        {
            get
            {
                return _currentFuleType;
            }
            set
            {
                FuleType type = (FuleType)value.TypeId;
                // The price row with the highest Id for this type becomes LastPrice, which
                // InsertRefule compares against.
                LastPrice = dbConn.Prices.Where(p => p.Fuletype == type).OrderByDescending(p => p.Id).FirstOrDefault();

                _currentFuleType = value;
                NotifyPropertyChanged("CurrentFuleType");
            }
        }

        public CarModel CurrentCar
        {
            get
            {
                return _currentCar;
            }
            set
            {
                if (value != null)
                {
                    _currentCar = value;
                    // Newest date first, the later insert first on the same date; RefuelList
                    // takes index 0 as the latest refuel.
                    RefuelList = new ObservableCollection<RefuelModel>(dbConn.Refuels.Where(r => r.CarId == _currentCar.Id).OrderByDescending(r => r.Date).ThenByDescending(r => r.Id));
                    // Id 0 marks the placeholder. Otherwise the fuel type comes from the latest
                    // refuel's price row, its enum value minus one used as the list index, and
                    // assigning through the property also reloads LastPrice.
                    if (_lastRefuel.Id != 0)
                    {
                        CurrentFuleType = this.FuleTypeList[(int)dbConn.Prices.Where(p => p.Id == _lastRefuel.PriceId).FirstOrDefault().Fuletype - 1];
                    }

                    NotifyPropertyChanged("CurrentCar");
                }
            }
        }

        public ObservableCollection<MonthModel> MonthChart
        {
            get
            {
                return _monthChart;
            }
            set
            {
                _monthChart = value;
                NotifyPropertyChanged("MonthChart");
            }
        }

        #endregion

        /// <summary>
        /// Needs CurrentCar and CurrentFuleType set; the refuel row takes its PriceId from
        /// LastPrice after the check below.
        /// </summary>
        public void InsertRefule(int mileage, float money, bool topup, float price, float capacity, DateTime date)
        {
            //se o valor do combustivel for diferente insere novo
            if ((this.LastPrice == null) || (price != this.LastPrice.Price))
            {
                var priceToInsert = new PriceModel() { Fuletype = (FuleType)this.CurrentFuleType.TypeId, Price = price, Date = date };
                dbConn.Prices.InsertOnSubmit(priceToInsert);
                dbConn.SubmitChanges();
                this.LastPrice = priceToInsert;
            }

            var refuelToInsert = new RefuelModel()
            {
                Mileage = mileage,
                Spend = money,
                Topup = topup,
                PriceId = this.LastPrice.Id,
                Capacity = capacity,
                CarId = this.CurrentCar.Id,
                Date = date
            };

            dbConn.Refuels.InsertOnSubmit(refuelToInsert);
            dbConn.SubmitChanges();

            // Same ordering as the CurrentCar setter, so the new row is at index 0 only if it is
            // latest by date; totals and averages are recomputed.
            this.RefuelList = new ObservableCollection<RefuelModel>(dbConn.Refuels.Where(r => r.CarId == _currentCar.Id).OrderByDescending(r => r.Date).ThenByDescending(r => r.Id));
        }

        /// <summary>
        /// A month of 6 or 12 covers that many calendar months ending with the current one; any
        /// other value takes every refuel after the fixed early start.
        /// </summary>
        public void CalculateChart(int month)
        {
            DateTime startDate;
            DateTime curDate = DateTime.Now;
            var curMonth = new DateTime(curDate.Year, curDate.Month, 1);
            // The first of next month, excluded by the strict < so all of the current month is
            // kept.
            var endDate = curMonth.AddMonths(1);
            if (month == 6)
            {
                // Five months back and one day more is the last day of the month before the
                // window, so the strict > keeps its first day; in July the window starts on the
                // first of February.
                startDate = curMonth.AddMonths(-5).AddDays(-1);
            }
            else if (month == 12)
            {
                startDate = curMonth.AddMonths(-11).AddDays(-1);
            }
            else
            {
                startDate = new DateTime(1900, 1, 1);
            }


            var query = from r in this.RefuelList
                        where r.Date.Date < endDate.Date && r.Date.Date > startDate.Date
                        group r by new { month = r.Date.Month, year = r.Date.Year } into s
                        select new MonthModel
                        {
                            Month = new DateTime(s.Key.year, s.Key.month, 1),
                            Capacity = s.Sum(r => r.Capacity),
                            Money = s.Sum(r => r.Spend)
                        };

            // Groups follow list order, newest first, so they are sorted oldest month first.
            var order = query.OrderBy(s => s.Month);

            MonthChart = new ObservableCollection<MonthModel>(order);

        }
    }
}
