/*
 * Edits or deletes one car record chosen by the id query parameter. OnNavigatedTo loads the car
 * into the name, description and default fields. Save copies those fields back onto the loaded
 * entity, checks that the name is non-empty and unique, and asks whether to take over the default
 * role if another car already holds it, then submits. Delete asks for confirmation, then removes
 * the car's stored image file, its refuel records and the car itself. Each finishing path
 * navigates to the main page with the car id, often through an Alert toast whose close runs the
 * navigation.
 */
using System;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using Coding4Fun.Phone.Controls;
using AutoBuddy.Models;

namespace AutoBuddy
{
    public partial class EditCar : PhoneApplicationPage
    {
        /// <summary>
        /// Parsed from the query string and sent back to the main page by BackHome; TryParse leaves
        /// it 0 when the id is not numeric.
        /// </summary>
        int carId;
        /// <summary>
        /// One data context for the page's lifetime; curCar is read through it, so edits made on
        /// curCar are written when SubmitChanges runs.
        /// </summary>
        Database dbConn;
        /// <summary>
        /// Set in OnNavigatedTo; stays null until then and when no car has the requested id.
        /// </summary>
        CarModel curCar;

        public EditCar()
        {
            InitializeComponent();

            carId = 0;
            curCar = null;
            dbConn = new Database(Database.ConnectionString);
        }

        protected override void OnNavigatedTo(System.Windows.Navigation.NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);

            // Reading QueryString["id"] throws if the key is absent; a non-numeric id or zero
            // shows an error that goes home when closed.
            if (!Int32.TryParse(NavigationContext.QueryString["id"], out carId))
            {
                Message("参数错误", "传入的参数错误");
                return;
            }

            if (carId == 0)
            {
                Message("参数错误", "传入的参数错误");
                return;
            }

            // The entity comes from dbConn itself, so later field changes and the delete act on
            // this same tracked object.
            curCar = (from c in dbConn.Cars
                      where c.Id == carId
                      select c).FirstOrDefault();

            if (curCar == null)
            {
                Message("参数错误", "汽车信息不存在");
                return;
            }

            tbCarName.Text = curCar.Name;
            tbCarDesc.Text = curCar.Desc;
            cbCarDefault.IsChecked = curCar.IsDefault;
        }

        private void BackHome()
        {
            // Example: carId 5 navigates to /MainPage.xaml?car=5.
            NavigationService.Navigate(new Uri("/MainPage.xaml?car=" + carId.ToString(), UriKind.Relative));
        }

        private void viewCarImage_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The name is escaped, so spaces or '&' in it reach the search page as they stand.
            NavigationService.Navigate(new Uri("/SearchCar.xaml?key=" + Uri.EscapeDataString(tbCarName.Text), UriKind.Relative));
        }


        private void btnSaveCar_Click(object sender, EventArgs e)
        {
            // Values go onto the entity first, so the checks below read them from curCar.
            curCar.Name = tbCarName.Text;
            curCar.Desc = tbCarDesc.Text;
            curCar.IsDefault = cbCarDefault.IsChecked ?? false;

            if (string.IsNullOrEmpty(curCar.Name))
            {
                Alert("车辆名称不能为空");
                return;
            }

            // The duplicate check leaves this car out, so saving it under its own unchanged name
            // passes.
            if ((from c in dbConn.Cars
                                    where c.Id != carId && c.Name == curCar.Name
                                    select c.Name).Count() > 0)
            {
                Alert("车辆名称已存在");
                return;
            }

            // The save waits for a prompt only when this car is marked default and some other car
            // already is; otherwise it submits at once below.
            if (curCar.IsDefault == true)
            {
                if ((from c in dbConn.Cars
                                        where c.Id != carId && c.IsDefault == true
                                        select c.Name).Count() > 0)
                {
                    MessagePrompt msgPrompt = new MessagePrompt
                    {
                        Title = "默认车辆已设定",
                        Message = "是否替换默认车辆？",
                        FontSize = 36,
                        Background = new SolidColorBrush(Colors.Transparent),
                        IsCancelVisible = true,
                    };

                    // On Ok the existing default car loses its flag; on cancel this car drops it
                    // instead. In both cases the name and description edits are still submitted.
                    msgPrompt.Completed += (s, o) =>
                    {
                        if (o.PopUpResult == PopUpResult.Ok)
                        {
                            (from c in dbConn.Cars
                             where c.IsDefault == true
                             select c).FirstOrDefault().IsDefault = false;
                        }
                        else
                        {
                            curCar.IsDefault = false;
                        }

                        dbConn.SubmitChanges();
                        Alert("车辆信息编辑成功", BackHome, 1000);
                    };
                    msgPrompt.Show();
                    // Returning here keeps the submit below from running before the user answers;
                    // the Completed handler submits instead.
                    return;
                }
            }

            dbConn.SubmitChanges();
            Alert("车辆信息编辑成功", BackHome, 1000);
        }

        private void btnDeleCar_Click(object sender, EventArgs e)
        {
            MessagePrompt msgPrompt = new MessagePrompt
            {
                Title = "删除车辆",
                Message = "是否删除这个车辆？删除后相关数据都会被清空",
                FontSize = 36,
                Background = new SolidColorBrush(Colors.Transparent),
                IsCancelVisible = true,
            };

            msgPrompt.Completed += (s, o) =>
            {
                if (o.PopUpResult == PopUpResult.Ok)
                {
                    // 删除图片
                    if (!string.IsNullOrEmpty(curCar.Image))
                    {
                        // Images sit in the carimage folder of the app's isolated storage, and
                        // Image holds the file name, so 'a.jpg' maps to carimage\a.jpg.
                        using (var store = IsolatedStorageFile.GetUserStoreForApplication())
                        {
                            string imagePath = "carimage\\" + curCar.Image;
                            if (store.FileExists(imagePath))
                            {
                                store.DeleteFile(imagePath);
                            }
                        }
                    }

                    // 删除加油记录
                    dbConn.Refuels.DeleteAllOnSubmit((from r in dbConn.Refuels
                                                      where r.CarId == curCar.Id
                                                      select r));

                    // 删除汽车
                    dbConn.Cars.DeleteOnSubmit(curCar);

                    // One submit writes the queued refuel deletes and the car delete together.
                    dbConn.SubmitChanges();

                    Alert("车辆删除成功", BackHome, 1000);
                }
            };

            msgPrompt.Show();
        }

        private void btnCancalCar_Click(object sender, EventArgs e)
        {
            // Navigates away without submitting, so text box edits that were not saved are
            // dropped.
            BackHome();
        }

        /// <summary>
        /// Error prompt with no cancel button; it is called only from OnNavigatedTo when the car
        /// cannot be loaded.
        /// </summary>
        private void Message(string title, string message)
        {
            MessagePrompt msgPrompt = new MessagePrompt
            {
                Title = title,
                Message = message,
                FontSize = 36,
                Background = new SolidColorBrush(Colors.Transparent),
            };
            // Any result navigates home, the back key too, as the page has no car to edit.
            msgPrompt.Completed += (o, e) =>
            {
                BackHome();
            };
            msgPrompt.Show();
        }

        /// <summary>
        /// Shows a toast for hidetime milliseconds (2000 by default). When an action is given, it
        /// runs after the toast closes, which is how save and delete return home after 1000 ms.
        /// </summary>
        private void Alert(string message, Action action = null, int hidetime = 2000)
        {
            ToastPrompt toastPrompt = new ToastPrompt
            {
                Message = message,
                Opacity = 0.9,
                FontSize = 36,
                MillisecondsUntilHidden = hidetime,
            };
            if (action != null)
            {
                toastPrompt.Completed += (s, e) =>
                {
                    action();
                };
            }
            toastPrompt.Show();
        }
    }
}
