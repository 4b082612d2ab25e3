/*
 * Page that searches web images by keyword and lets the user pick one as a car picture. A search
 * clears the list, increments searchNo and requests page 1. Each completed response appends up to
 * eight thumbnails to ImageList, which the list control shows, then requests the next page while
 * the cursor reports more pages and fewer than six have loaded. Picking a thumbnail downloads it
 * into the temp folder of isolated storage under a new GUID name, then navigates to CreateCar with
 * that name and the must flag received on arrival.
 */
using System;
using System.Net;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using System.Collections.ObjectModel;
using AutoBuddy.Common;
using System.Runtime.Serialization.Json;
using System.IO;
using Coding4Fun.Phone.Controls;
using System.IO.IsolatedStorage;

namespace AutoBuddy
{
    public partial class SearchCar : PhoneApplicationPage
    {
        /// <summary>
        /// Parsed from the must query value and passed unchanged to CreateCar; it stays false when
        /// the value is missing or cannot be parsed.
        /// </summary>
        private bool doMust = false;

        // 当前搜索的序号，旧搜索的翻页结果不再加入列表
        private int searchNo = 0;

        readonly String GoogleApiKey = "YOUR_GOOGLE_API_KEY";

        // Constructor
        public SearchCar()
        {
            InitializeComponent();
            // ImageList's initializer runs before this body, so the bound collection already
            // exists, and later adds and clears show up without rebinding.
            SearchImageList.ItemsSource = ImageList;
        }

        ObservableCollection<SearchResultView> ImageList = new ObservableCollection<SearchResultView>();

        protected override void OnNavigatedTo(System.Windows.Navigation.NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);
            if (NavigationContext.QueryString != null && NavigationContext.QueryString.Count > 0)
            {
                // 关键字
                if (NavigationContext.QueryString.Keys.Contains("key"))
                {
                    txtSearch.Text = NavigationContext.QueryString["key"];
                }

                // 是否是搜索界面
                if (NavigationContext.QueryString.Keys.Contains("must"))
                {
                    Boolean.TryParse(NavigationContext.QueryString["must"], out doMust);
                }
            }
        }


        /// <summary>
        /// Shows a toast for hidetime milliseconds; if an action is given, it runs when the toast's
        /// Completed event fires.
        /// </summary>
        private void Alert(string message, Action action = null, int hidetime = 2000)
        {
            ToastPrompt toast = new ToastPrompt();
            toast.Message = message;
            toast.Opacity = 0.9;
            toast.FontSize = 36;
            toast.MillisecondsUntilHidden = hidetime;
            if (action != null)
            {
                toast.Completed += (s, e) =>
                {
                    action();
                };
            }
            toast.Show();
        }
        

        private void GetSearchImage(String keyword, int page)
        {
            sProcessBar.IsIndeterminate = true;
            // Captures the search number at request time; a reply is dropped if a newer search has
            // started since.
            int no = searchNo;
            int rsz = 8;
            // Zero-based offset: page 1 starts at 0 and page 3 at 16.
            int start = (page - 1) * rsz;
            WebClient wc = new WebClient();
            wc.Headers["Referer"] = "http://www.sample-site.example";
            wc.DownloadStringAsync(new Uri("http://ajax.googleapis.com/ajax/services/search/images?v=1.0&lr=lang_zh-CN&rsz=" + rsz.ToString() + "&start=" + start.ToString() + "&q=" + HttpUtility.UrlEncode(keyword) + "&key=" + GoogleApiKey));
            wc.DownloadStringCompleted += (s, arg) =>
            {
                // A stale reply returns before touching the progress bar, leaving the bar to the
                // newer search.
                if (no != searchNo)
                {
                    return;
                }
                if (arg.Error == null)
                {
                    JsonResult jsonResult = null;
                    using (MemoryStream stream = new MemoryStream(Encoding.UTF8.GetBytes(arg.Result)))
                    {
                        DataContractJsonSerializer ds = new DataContractJsonSerializer(typeof(JsonResult));
                        jsonResult = (JsonResult)ds.ReadObject(stream);
                    }
                    // A missing level, a status other than 200 or an empty list all lead to the
                    // no-results toast.
                    if (jsonResult != null && jsonResult.responseStatus == 200 && jsonResult.responseData != null && jsonResult.responseData.results != null && jsonResult.responseData.results.Count > 0)
                    {
                        foreach (ResponseDataResult result in jsonResult.responseData.results)
                        {
                            ImageList.Add(new SearchResultView {ThumbUrl = result.tbUrl,ImageUrl = result.url});
                        }

                        // 加载状态
                        sProcessBar.IsIndeterminate = false;

                        // 翻页
                        if (jsonResult.responseData.cursor.pages.Count > page && page < 6)
                        {
                            // Recursion stops once the cursor lists no more pages than the current
                            // page, or the page reaches 6, so at most six pages of eight (48
                            // images) load; with 4 cursor pages it stops after page 4.
                            GetSearchImage(keyword, page + 1);
                        }
                    }
                    else
                    {
                        // 加载状态
                        sProcessBar.IsIndeterminate = false;
                        Alert("没有搜索到相关图片");
                    }
                }
                else {
                    // 加载状态
                    sProcessBar.IsIndeterminate = false;
                    Alert("无法完成搜索，网络连接异常");
                }
            };
        }

        private void btnSearch_Click(object sender, RoutedEventArgs e)
        {
            // 清除搜索结果
            ImageList.Clear();

            string keyword = txtSearch.Text;
            // The list is already cleared at this point, so an empty keyword also wipes the old
            // results.
            if (String.IsNullOrEmpty(keyword))
            {
                Alert("请输入搜索关键字");
                return;
            }

            // Incrementing before the request makes any replies still pending from the previous
            // search stale.
            searchNo++;
            GetSearchImage(keyword, 1);
        }

        private void SearchImageList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Resetting SelectedIndex below re-enters this handler with -1, which this check
            // ignores.
            if (SearchImageList.SelectedIndex != -1) {
                // 加载正在加载
                sProcessBar.IsIndeterminate = true;

                // A new GUID name for each pick keeps earlier downloads in temp from being
                // overwritten.
                var filename = Guid.NewGuid().ToString() + ".jpg";
                SearchResultView searchresult = (SearchResultView)SearchImageList.SelectedItem;
                // 清除选择，返回后可再次点选同一图片
                SearchImageList.SelectedIndex = -1;
                WebClient wc = new WebClient();
                // Only the thumbnail URL is downloaded, not the full-size ImageUrl.
                wc.OpenReadAsync(new Uri(searchresult.ThumbUrl));
                wc.OpenReadCompleted += (s, args) => {
                    // On success the file is written before navigating, so CreateCar can open it
                    // under temp with the passed name.
                    if (args.Error == null)
                    {
                        using (IsolatedStorageFile isolatedFile = IsolatedStorageFile.GetUserStoreForApplication())
                        {
                            // CreateFile needs the folder to exist, so the folder is created on
                            // first use.
                            if (!isolatedFile.DirectoryExists("temp"))
                            {
                                isolatedFile.CreateDirectory("temp");
                            }
                            using (IsolatedStorageFileStream isolatedFileStream = isolatedFile.CreateFile("temp\\" + filename))
                            {
                                // The buffer is sized to the stream's Length so that it holds the
                                // whole response.
                                byte[] array = new byte[args.Result.Length];
                                args.Result.Read(array, 0, array.Length);
                                isolatedFileStream.Write(array, 0, array.Length);
                            }
                        }


                        // 去掉加载状态
                        sProcessBar.IsIndeterminate = false;

                        // 跳转
                        NavigationService.Navigate(new Uri("/CreateCar.xaml?must=" + doMust.ToString() + "&image=" + filename, UriKind.Relative));
                    }
                    else
                    {
                        // 去掉加载状态
                        sProcessBar.IsIndeterminate = false;
                        Alert("无法下载图片，网络出现异常");
                    }
                };
            }
            
        }
    }
}
