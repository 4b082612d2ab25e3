/*
 * Loads one refuel record by the "id" query value, fills the editing controls from it, its price
 * row and its car, and lets the user save changes, delete the record or go back to MainPage. A bad
 * id or a missing record opens a message prompt whose completion navigates home. Choosing a fuel
 * type looks up that type's newest stored price, and edits to cost or price recompute the
 * capacity. Saving checks the date, then checks the mileage against the car's previous record,
 * then checks cost, capacity and price. It then reuses the shown price row or inserts a new one,
 * and submits the record's new values. Every handler shares the one dbConn, curRefuel and
 * lastPrice set up on first navigation.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using AutoBuddy.Models;
using Coding4Fun.Phone.Controls;
using System.Windows.Navigation;

namespace AutoBuddy
{
    public partial class EditRefuel : PhoneApplicationPage
    {
        /// <summary>
        /// Parsed from the "id" query value; zero is treated as invalid.
        /// </summary>
        private int refuelId;
        private RefuelModel curRefuel;//当前记录
        private Database dbConn;
        /// <summary>
        /// An Id of 0 marks a placeholder that is not stored, which makes saving insert a new price
        /// row.
        /// </summary>
        private PriceModel lastPrice;//最后访问的价格数据
        private FuleTypeClass curFuleType;
        /// <summary>
        /// Lets OnNavigatedTo load the record only once, so coming back to the page after leaving
        /// it does not overwrite the user's edits.
        /// </summary>
        private bool isFirstRun;

        public EditRefuel()
        {
            InitializeComponent();
            isFirstRun = true;
            refuelId = 0;
            curRefuel = null;
            dbConn = new Database(Database.ConnectionString);
        }

        //显示一个消息提示
        private void Alert(string message,Action action=null, int hidetime = 2000)
        {
            // The prompt hides after hidetime milliseconds, 2000 by default.
            ToastPrompt prompt = new ToastPrompt
            {
                Message = message,//显示的文本
                Opacity = 0.9,  //不透明度，0->1由透明到不透明
                MillisecondsUntilHidden = hidetime,//显示的时间
                FontSize=36//字体大小               
            };
            if (action != null)
            {
                // The action runs only after the toast completes, so the message is seen before,
                // for example, navigating home.
                prompt.Completed += (s, e) =>
                {
                    action();
                };
            }
            prompt.Show();
        }

        //显示一个消息提示
        private void Message(string title, string message)
        {
            // No cancel option is set here, so the prompt completes with a single result.
            MessagePrompt prompt = new MessagePrompt();
            prompt.Title = title;
            prompt.Message = message;
            prompt.FontSize = 36;
            prompt.Background=new SolidColorBrush(Colors.Transparent);
            prompt.Completed += (o, e) =>
            {
                // Any result returns home, as the page has no record to edit.
                BackHome();
            };
            prompt.Show();
        }

        //返回主界面
        private void BackHome()
        {
            NavigationService.Navigate(new Uri("/MainPage.xaml", UriKind.Relative));
        }

        //页面导航进入时，相当于Page_Load
        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);
            //如果是第一次运行
            if (isFirstRun)
            {
                isFirstRun = false;

                //获取传值
                if (!int.TryParse(NavigationContext.QueryString["id"], out refuelId))
                {
                    Message("参数错误","传入的参数错误");
                    return;
                }
                else
                {
                    // TryParse accepts "0", but zero is rejected the same way as unparsable text.
                    if (refuelId == 0)
                    {
                        Message("参数错误","传入的参数错误");
                        return;
                    }
                }
                //获取记录信息
                curRefuel = dbConn.Refuels.Where(c => c.Id == refuelId).FirstOrDefault();
                // Null when no stored record has this id.
                if (curRefuel == null)
                {
                    Message("参数错误","记录信息不存在");
                    return;
                }
                //类型列表
                var typeList = FuleTypeHelper.GetList();
                // The list is bound before SelectedItem is set below, so the selected item is one
                // of its entries.
                this.refuleType.ItemsSource= typeList;
                //是否加满
                this.refuleTopup.IsChecked = curRefuel.Topup;
                //加油量
                this.refuleCapacity.Text = curRefuel.Capacity.ToString();
                //里程
                this.refuelMileage.Text = curRefuel.Mileage.ToString();
                //消费
                this.refuelMoney.Text = curRefuel.Spend.ToString();
                //日期
                this.refuleDate.Value = curRefuel.Date;
                //获取记录对应的价格信息
                lastPrice = dbConn.Prices.Where(p => p.Id == curRefuel.PriceId).FirstOrDefault();
                //如果获取不到则返回0
                if (lastPrice == null)
                {
                    // Id 0 marks this as unsaved, so a save always inserts a new price row for it;
                    // WQ93 is the type used when none is known.
                    lastPrice = new PriceModel
                    {
                        Id = 0,
                        Price = 0F,
                        Fuletype = FuleType.WQ93,
                        Date = DateTime.Now
                    };
                }
                //当前引用类型，用于列表选择
                curFuleType = typeList[(int)(lastPrice.Fuletype)-1];
                // Setting SelectedItem raises refuleType_SelectionChanged, which replaces
                // lastPrice with the newest stored price of this type; the record's own price is
                // kept, shown and compared with on save.
                var recordPrice = lastPrice;
                this.refuleType.SelectedItem = curFuleType;//选择列表
                lastPrice = recordPrice;
                //油价
                this.refulePrice.Text = lastPrice.Price.ToString();
                //车辆信息
                var car = dbConn.Cars.Where(c => c.Id == curRefuel.CarId).FirstOrDefault();
                // The car name is only displayed; saving never changes CarId.
                this.refuelCar.Text = car.Name;
            }
        }

        //保存按钮
        private void saveBtn_Click(object sender, EventArgs e)
        {
            //获取日期
            DateTime date;
            // The date is read back through the control's ValueString and parsed again.
            if (!DateTime.TryParse(this.refuleDate.ValueString, out date))
            {
                Alert("日期选择有错误");
                return;
            }
            //日期不能大于现在的日期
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
            //获得对比的数据
            bool isok = false;
            // Picks the same car's newest other record dated on or before the chosen day, with
            // higher Id breaking ties. Example: if that record reads 12000, a mileage of 12000 is
            // rejected and 12001 is accepted.
            var prevRefuel = dbConn.Refuels.Where(r => r.Id != curRefuel.Id && r.CarId == curRefuel.CarId && r.Date <= date.Date).OrderByDescending(r => r.Date).ThenByDescending(r => r.Id).FirstOrDefault();
            if (prevRefuel == null)//如果没有数据则直接成立
            {
                isok = true;
            }
            else
            {
                isok = mileage > prevRefuel.Mileage;
            }
            if (!isok)
            {
                Alert("请输入有效的里程数");
                return;
            }
            //获取消费
            float spend = 0f;
            if (!float.TryParse(this.refuelMoney.Text, out spend))
            {
                Alert("请输入有效的费用");
                return;
            }
            // Only zero is rejected here; a negative cost passes.
            if (spend == 0f)
            {
                Alert("请输入有效的费用");
                return;
            }
            //获取加油量
            float capacity = 0f;
            if (!float.TryParse(this.refuleCapacity.Text, out capacity))
            {
                Alert("请输入有效的油量");
                return;
            }
            if (capacity == 0f)
            {
                Alert("请输入有效的油量");
                return;
            }
            //获取油价
            float price = 0F;
            if (!float.TryParse(this.refulePrice.Text, out price))
            {
                Alert("请输入有效的油价");
                return;
            }
            if (price == 0f)
            {
                Alert("请输入有效的油价");
                return;
            }
            //获取是否加满
            bool istop = this.refuleTopup.IsChecked ?? false;

            //插入对应的实体类对象
            if (lastPrice.Id == 0 || (price != lastPrice.Price))
            {
                // A new row is needed for a placeholder or an edited price. Example: the stored
                // row shows 7.5 and the user types 7.8, so a 7.8 row is added with the refuel's
                // date and the selected type.
                var newPrice = new PriceModel
                {                    
                    Fuletype = (FuleType)curFuleType.TypeId,
                    Price = price,
                    Date = date
                };
                dbConn.Prices.InsertOnSubmit(newPrice);
                // Submitted before the record is updated, so newPrice.Id is read back after the
                // row is stored.
                dbConn.SubmitChanges();
                curRefuel.PriceId = newPrice.Id;//写入油价对应的ID     
            }
            else
            {
                // The shown price is a stored row, possibly of another fuel type chosen here.
                curRefuel.PriceId = lastPrice.Id;
            }
            curRefuel.Mileage = mileage;
            curRefuel.Spend = spend;
            curRefuel.Topup = istop;
            curRefuel.Capacity = capacity;
            curRefuel.Date = date;

            // This persists the field changes and the PriceId.
            dbConn.SubmitChanges();
            // Success shows for 1000 ms, then the page returns home.
            Alert("记录修改成功", BackHome,1000);
        }

        //删除按钮
        private void deleBtn_Click(object sender, EventArgs e)
        {
            MessagePrompt prompt = new MessagePrompt();
            prompt.Title = "删除记录";
            prompt.Message = "是否删除这个记录？记录删除后无法恢复";
            prompt.FontSize = 36;
            prompt.Background=new SolidColorBrush(Colors.Transparent);
            // With cancel shown, only an Ok result deletes; any other result leaves the record
            // untouched.
            prompt.IsCancelVisible = true;
            prompt.Completed += (s, o) =>
            {
                if (o.PopUpResult == PopUpResult.Ok)
                {
                    //删除记录
                    dbConn.Refuels.DeleteOnSubmit(curRefuel);
                    dbConn.SubmitChanges();
                    // The toast waits 1000 ms before returning home, because the deleted record
                    // can no longer be edited.
                    Alert("记录删除成功", BackHome,1000);
                }
            };
            prompt.Show();
        }

        //取消按钮
        private void cancelBtn_Click(object sender, EventArgs e)
        {
            BackHome();
        }

        //改变油类型的时候
        private void refuleType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // An index of -1 means nothing is selected, and the handler does nothing.
            if (refuleType.SelectedIndex != -1)
            {
                curFuleType = (FuleTypeClass)refuleType.SelectedItem;                
                var type = (FuleType)curFuleType.TypeId;
                var typePrices = dbConn.Prices.Where(p => p.Fuletype == type).OrderByDescending(p => p.Date).ThenByDescending(p => p.Id);
                // With no stored price for this type, a placeholder is used and the price text is
                // left as it was, so saving inserts a new row.
                if (typePrices.Count() == 0)
                {
                    lastPrice = new PriceModel
                    {
                        Id = 0,
                        Price = 0F,
                        Fuletype = type,
                        Date = DateTime.Now
                    };
                }
                else
                {
                    // The newest row by date, and by higher Id on equal dates, becomes the price
                    // compared with on save.
                    lastPrice = typePrices.FirstOrDefault();
                    //刷新油价
                    this.refulePrice.Text = lastPrice.Price.ToString();
                }
            }
        }

        //计算油量
        private void CalculateRefule()
        {
            float money = 0F;
            float price = 0F;
            // Cost is parsed as a float, as on save. For example, 300 / 7.5 gives 40.
            if (float.TryParse(refuelMoney.Text, out money) && float.TryParse(refulePrice.Text, out price))
            {
                // If either value is zero or negative, the capacity the user typed is left as it
                // is.
                if (money > 0 && price > 0)
                {
                    // Rounded to two places, e.g. 200 / 7.3 = 27.397 shows as 27.4.
                    this.refuleCapacity.Text = Math.Round(money / price,2).ToString();
                }
            }
        }

        //油价变化之后
        private void refulePrice_TextChanged(object sender, TextChangedEventArgs e)
        {
            // This also runs when the type handler writes a fetched price into the box, so
            // capacity follows the new price.
            CalculateRefule();
        }

        //获取焦点清空数值
        private void refulePrice_GotFocus(object sender, RoutedEventArgs e)
        {
            float price = 0F;
            // Clears an unparsable or zero price so the user can type a fresh one; any other value
            // is kept.
            if (!float.TryParse(refulePrice.Text, out price))
            {
                this.refulePrice.Text = string.Empty;
            }
            else
            {
                if (price == 0f)
                {
                    this.refulePrice.Text = string.Empty;
                }
            }
        }

        /// <summary>
        /// A change in cost recomputes the capacity from the current price.
        /// </summary>
        private void refuelMoney_TextChanged(object sender, TextChangedEventArgs e)
        {
            CalculateRefule();
        }
    }
}
