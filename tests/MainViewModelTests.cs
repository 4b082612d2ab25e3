/*
 * Tests MainViewModel against a fresh in-memory database per test. Each test seeds cars, and
 * sometimes prices and refuels, through NewDatabase. It then checks which car is chosen, how
 * refuels and prices are stored and ordered, the totals, the averages, mileage validation and the
 * monthly chart.
 */
using System;
using System.Linq;
using AutoBuddy.Models;
using AutoBuddy.ViewModels;
using Xunit;

namespace AutoBuddy.Tests
{
    // Every test here points the static Database.ConnectionString at a database of its own, so
    // they run one at a time (one class, and no parallel collections).
    public class MainViewModelTests
    {
        /// <summary>
        /// A new GUID-named connection string gives each call an empty database whose id counters
        /// start at 1. SubmitChanges fills in the cars' Ids, which the tests then pass to
        /// MainViewModel. The context is returned so tests can add rows or inspect tables.
        /// </summary>
        private static Database NewDatabase(params CarModel[] cars)
        {
            Database.ConnectionString = "Data Source=isostore:/" + Guid.NewGuid().ToString("N") + ".sdf";
            var db = new Database(Database.ConnectionString);
            db.CreateDatabase();
            foreach (var car in cars)
            {
                db.Cars.InsertOnSubmit(car);
            }
            db.SubmitChanges();
            return db;
        }

        [Fact]
        public void ChoosesTheGivenCarElseTheDefaultCar()
        {
            var first = new CarModel { Name = "A" };
            var byDefault = new CarModel { Name = "B", IsDefault = true };
            var third = new CarModel { Name = "C" };
            NewDatabase(first, byDefault, third);

            // third.Id is 3 here; both 0 and the unknown 99 fall back to the car flagged
            // IsDefault, and CarList still holds all three.
            Assert.Equal("C", new MainViewModel(third.Id).CurrentCar.Name);
            Assert.Equal("B", new MainViewModel(0).CurrentCar.Name);
            var unknown = new MainViewModel(99);
            Assert.Equal("B", unknown.CurrentCar.Name);
            Assert.Equal(3, unknown.CarList.Count);
        }

        [Fact]
        public void WithoutDefaultTakesTheFirstCarAndWithoutCarsNone()
        {
            NewDatabase(new CarModel { Name = "A" }, new CarModel { Name = "B" });
            Assert.Equal("A", new MainViewModel(0).CurrentCar.Name);

            // With no cars CurrentCar is null, which is what sends MainPage to car creation.
            NewDatabase();
            var empty = new MainViewModel(0);
            Assert.Null(empty.CurrentCar);
            Assert.Empty(empty.CarList);
            Assert.True(empty.IsValidMileage(0));
        }

        [Fact]
        public void InsertRefuleStoresPricesOnlyWhenChangedAndRecomputesTotals()
        {
            var car = new CarModel { Name = "A" };
            var db = NewDatabase(car);
            var vm = new MainViewModel(car.Id);
            Assert.Empty(vm.RefuelList);
            Assert.True(vm.IsValidMileage(0));
            vm.CurrentFuleType = vm.FuleTypeList[2];
            Assert.Null(vm.LastPrice);

            var day = DateTime.Today.AddDays(-10);
            // The first two refuels share the price 7.5, so only one price row exists after them;
            // the 8 adds a second.
            vm.InsertRefule(500, 300f, true, 7.5f, 40f, day);
            vm.InsertRefule(1000, 150f, false, 7.5f, 20f, day.AddDays(2));
            Assert.Single(db.Prices);
            vm.InsertRefule(1500, 160f, true, 8f, 20f, day.AddDays(4));

            var prices = db.Prices.OrderBy(p => p.Id).ToList();
            Assert.Equal(new[] { 7.5f, 8f }, prices.Select(p => p.Price));
            Assert.All(prices, p => Assert.Equal(FuleType.WQ93, p.Fuletype));
            Assert.Equal(8f, vm.LastPrice.Price);

            // Traced totals: 40+20+20 = 80 litres; 80/1500*100 ≈ 5.33 and (300+150+160 = 610)/1500
            // ≈ 0.41 agree with the expected averages.
            Assert.Equal(new[] { 1500, 1000, 500 }, vm.RefuelList.Select(r => r.Mileage));
            Assert.Equal(1500, vm.LastRefuel.Mileage);
            // The 1000 refuel reuses the 7.5 row rather than a copy of it, and the last refuel
            // points at the 8 row.
            Assert.Equal(prices[1].Id, vm.LastRefuel.PriceId);
            Assert.Equal(prices[0].Id, vm.RefuelList[1].PriceId);
            Assert.Equal(80f, vm.TotalOil);
            Assert.Equal(5.33f, vm.AverageOil);
            Assert.Equal(0.41f, vm.AveragePrice);
            Assert.False(vm.IsValidMileage(1500));
            Assert.True(vm.IsValidMileage(1501));
            // A new view model over the same database still sees all three refuels, so they were
            // stored and not only listed.
            Assert.Equal(3, new MainViewModel(car.Id).RefuelList.Count);
        }

        [Fact]
        public void LatestDatedRefuelIsLastEvenWhenInsertedFirst()
        {
            var car = new CarModel { Name = "A" };
            NewDatabase(car);
            var vm = new MainViewModel(car.Id);
            vm.CurrentFuleType = vm.FuleTypeList[2];

            // These are inserted with the newest date first, so the order must come from the
            // dates: 2000 stays last, and the mileage check compares against 2000, not the
            // later-inserted 1000.
            vm.InsertRefule(2000, 300f, true, 7.5f, 40f, DateTime.Today.AddDays(-1));
            vm.InsertRefule(1000, 150f, true, 7.5f, 20f, DateTime.Today.AddDays(-5));

            Assert.Equal(2000, vm.LastRefuel.Mileage);
            Assert.Equal(new[] { 2000, 1000 }, vm.RefuelList.Select(r => r.Mileage));
            Assert.False(vm.IsValidMileage(1500));
            Assert.Equal(2000, new MainViewModel(car.Id).LastRefuel.Mileage);
        }

        [Fact]
        public void CarWithRefuelsBringsInTheTypeOfItsLastRefuel()
        {
            var car = new CarModel { Name = "A" };
            var db = NewDatabase(car);
            var used = new PriceModel { Fuletype = FuleType.WQ97, Price = 8.1f, Date = DateTime.Today };
            db.Prices.InsertOnSubmit(used);
            db.Prices.InsertOnSubmit(new PriceModel { Fuletype = FuleType.WQ93, Price = 7.5f, Date = DateTime.Today });
            // Submitting here assigns used.Id (1) before the refuel below refers to it; until then
            // it would be 0.
            db.SubmitChanges();
            var newest = new PriceModel { Fuletype = FuleType.WQ97, Price = 8.3f, Date = DateTime.Today };
            db.Prices.InsertOnSubmit(newest);
            db.Refuels.InsertOnSubmit(new RefuelModel { CarId = car.Id, Mileage = 100, PriceId = used.Id, Spend = 81f, Capacity = 10f, Date = DateTime.Today });
            db.SubmitChanges();

            var vm = new MainViewModel(car.Id);

            Assert.Equal("97#汽油", vm.CurrentFuleType.TypeDesc);
            Assert.Equal(4, vm.CurrentFuleType.TypeId);
            // The refuel used the 8.1 price, yet LastPrice is the newer 8.3 row of the same type,
            // and the WQ93 row is passed over.
            Assert.Equal(newest.Id, vm.LastPrice.Id);
            Assert.Equal(new[] { "0#柴油", "90#汽油", "93#汽油", "97#汽油" }, vm.FuleTypeList.Select(t => t.TypeDesc));
        }

        [Fact]
        public void CalculateChartGroupsByMonthWithinTheWindow()
        {
            var car = new CarModel { Name = "A" };
            NewDatabase(car);
            var vm = new MainViewModel(car.Id);
            vm.CurrentFuleType = vm.FuleTypeList[2];
            var month = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1);

            vm.InsertRefule(100, 100f, true, 5f, 20f, month.AddMonths(-20));
            vm.InsertRefule(200, 110f, true, 5f, 22f, month.AddMonths(-12));
            vm.InsertRefule(300, 120f, true, 5f, 24f, month.AddMonths(-8));
            // One day before month -5 falls in month -6, just outside the six-month window.
            vm.InsertRefule(400, 130f, true, 5f, 26f, month.AddMonths(-5).AddDays(-1));
            vm.InsertRefule(500, 140f, true, 5f, 28f, month.AddMonths(-5));
            vm.InsertRefule(600, 50f, true, 5f, 10f, month);
            vm.InsertRefule(700, 60f, true, 5f, 12f, month);

            vm.CalculateChart(6);
            Assert.Equal(new[] { month.AddMonths(-5), month }, vm.MonthChart.Select(m => m.Month));
            // Months come oldest first; the current month sums two refuels: 50+60 = 110 money and
            // 10+12 = 22 litres.
            Assert.Equal(new[] { 140f, 110f }, vm.MonthChart.Select(m => m.Money));
            Assert.Equal(new[] { 28f, 22f }, vm.MonthChart.Select(m => m.Capacity));
            Assert.Equal(month.ToString("yyyy-MM"), vm.MonthChart[1].FormatMonth);

            vm.CalculateChart(12);
            // With 12, months -11 to 0 are kept, so -12 and -20 drop out; 0 keeps every month.
            Assert.Equal(new[] { -8, -6, -5, 0 }, vm.MonthChart.Select(m => Months(month, m.Month)));

            vm.CalculateChart(0);
            Assert.Equal(new[] { -20, -12, -8, -6, -5, 0 }, vm.MonthChart.Select(m => Months(month, m.Month)));
        }

        private static int Months(DateTime from, DateTime to)
        {
            // Counts calendar months and ignores days: March back to November of the year before
            // gives 12*(-1)+11-3 = -4.
            return (to.Year - from.Year) * 12 + to.Month - from.Month;
        }
    }
}
