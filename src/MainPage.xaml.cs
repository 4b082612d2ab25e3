/*
 * Home page: each time it is shown, it builds a MainViewModel for the car named in the query
 * string, and sends the user to car creation when there is no car at all. The save button reads
 * the refuel form field by field and hands the values to the view model. The list, the buttons and
 * the menu open the edit, create, chart and about views, passing ids and month counts in the query
 * string or a button's Tag.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Coding4Fun.Phone.Controls;
using AutoBuddy.Models;
using AutoBuddy.ViewModels;

namespace AutoBuddy
{
    public partial class MainPage : PhoneApplicationPage
    {
        private MainViewModel viewModel;

        public MainPage()
        {
            InitializeComponent();
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);

            // EditCar 传回的车辆，没有或不是数字时为 0
            int carId = 0;
            string car;
            // A missing or non-numeric car value leaves 0; the tests show that 0 or an unknown id
            // picks the default car, or else the first car.
            if (NavigationContext.QueryString.TryGetValue("car", out car))
            {
                int.TryParse(car, out carId);
            }

            // The view model is rebuilt on every arrival, including a return from the edit pages,
            // so the view shows the stored data as it is now.
            viewModel = new MainViewModel(carId);
            // With no car the page keeps no DataContext; the navigation is queued on the
            // dispatcher so it runs after OnNavigatedTo returns.
            if (viewModel.CurrentCar == null)
            {
                // 还没有车辆，必须先添加一辆
                Dispatcher.BeginInvoke(() => NavigationService.Navigate(new Uri("/CreateCar.xaml?must=true", UriKind.Relative)));
                return;
            }

            this.DataContext = viewModel;
        }

        //显示一个消息提示
        private void Alert(string message, Action action = null, int hidetime = 2000)
        {
            ToastPrompt prompt = new ToastPrompt
            {
                Message = message,
                Opacity = 0.9,
                MillisecondsUntilHidden = hidetime,
                FontSize = 36
            };
            if (action != null)
            {
                // The action runs only once the toast has hidden, after hidetime milliseconds.
                prompt.Completed += (s, e) =>
                {
                    action();
                };
            }
            prompt.Show();
        }

        //保存加油记录，检查与 EditRefuel 的保存相同
        private void saveBtn_Click(object sender, EventArgs e)
        {
            //获取日期
            DateTime date;
            // Checks stop at the first failure, so at most one toast appears and nothing is saved
            // unless every field passes.
            if (!DateTime.TryParse(this.refuleDate.ValueString, out date))
            {
                Alert("日期选择有错误");
                return;
            }
            if (date > DateTime.Now)
            {
                Alert("时间不能大于当前时间");
                return;
            }
            //获取里程
            int mileage = 0;
            if (!int.TryParse(this.refuelMileage.Text, out mileage))
            {
                Alert("请输入里程数");
                return;
            }
            // In the tests a mileage must exceed that of the latest-dated refuel (after 1500, 1500
            // fails and 1501 passes); with no refuels 0 passes.
            if (!viewModel.IsValidMileage(mileage))
            {
                Alert("请输入有效的里程数");
                return;
            }
            //获取消费
            float spend = 0f;
            if (!float.TryParse(this.refuelMoney.Text, out spend) || spend == 0f)
            {
                Alert("请输入有效的费用");
                return;
            }
            //获取加油量
            float capacity = 0f;
            if (!float.TryParse(this.refuleCapacity.Text, out capacity) || capacity == 0f)
            {
                Alert("请输入有效的油量");
                return;
            }
            //获取油价
            float price = 0f;
            if (!float.TryParse(this.refulePrice.Text, out price) || price == 0f)
            {
                Alert("请输入有效的油价");
                return;
            }
            bool istop = this.refuleTopup.IsChecked ?? false;

            // The view model takes mileage, spend, top-up flag, price, capacity and date, which is
            // not the order the fields are read.
            viewModel.InsertRefule(mileage, spend, istop, price, capacity, date);
            Alert("记录添加成功");
        }

        private void addCarBtn_Click(object sender, EventArgs e)
        {
            NavigationService.Navigate(new Uri("/CreateCar.xaml", UriKind.Relative));
        }

        private void editCarBtn_Click(object sender, RoutedEventArgs e)
        {
            NavigationService.Navigate(new Uri("/EditCar.xaml?id=" + ((Button)sender).Tag, UriKind.Relative));
        }

        private void refuelList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var refuel = refuelList.SelectedItem as RefuelModel;
            if (refuel != null)
            {
                // Clearing the selection lets the same row be tapped again; it raises this handler
                // once more with no selected item, which the null check skips.
                refuelList.SelectedIndex = -1;
                NavigationService.Navigate(new Uri("/EditRefuel.xaml?id=" + refuel.Id, UriKind.Relative));
            }
        }

        //图表：6 个月、12 个月或全部（0）
        private void chartBtn_Click(object sender, RoutedEventArgs e)
        {
            // The Tag must be a digit string such as "6", or int.Parse throws; in the tests 6
            // keeps the current month and the five before it.
            viewModel.CalculateChart(int.Parse((string)((Button)sender).Tag));
        }

        private void aboutMenu_Click(object sender, EventArgs e)
        {
            MessagePrompt prompt = new MessagePrompt
            {
                Title = "关于",
                Body = new AboutPromptBody(),
                Background = new SolidColorBrush(Colors.Transparent)
            };
            prompt.Show();
        }
    }
}
