/*
 * Starts the app: makes sure the local database exists before any page builds its view model from
 * it, then creates the navigation frame and shows it as the root visual once the first navigation
 * completes.
 */
using System.Windows;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using AutoBuddy.Models;

namespace AutoBuddy
{
    public partial class App : Application
    {
        public PhoneApplicationFrame RootFrame { get; private set; }

        public App()
        {
            InitializeComponent();

            // 第一次运行时创建本地数据库
            using (var dbConn = new Database(Database.ConnectionString))
            {
                // The check keeps CreateDatabase from running on a database that is already there.
                if (!dbConn.DatabaseExists())
                {
                    dbConn.CreateDatabase();
                }
            }

            // The frame opens the manifest's DefaultTask (MainPage.xaml) and becomes the root
            // visual once that first page is shown.
            RootFrame = new PhoneApplicationFrame();
            RootFrame.Navigated += CompleteInitializePhoneApplication;
        }

        private void CompleteInitializePhoneApplication(object sender, NavigationEventArgs e)
        {
            RootVisual = RootFrame;
            // Detaching keeps later navigations from setting the root visual again.
            RootFrame.Navigated -= CompleteInitializePhoneApplication;
        }
    }
}
