/*
 * Creates a new car record from a form, with an optional picture. Query values can disable an
 * application bar button and load a picture from the isolated-storage temp folder; the picture's
 * file name is kept in carImage. The create handler checks the name, looks for duplicates and for
 * an existing default car, and may ask before moving the default flag. It then calls SaveCar,
 * which stores a 120x90 JPEG copy of the picture and inserts the row, and shows a toast whose
 * completion returns to the main page.
 */
using System;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Navigation;
using System.Windows.Media.Imaging;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;

using Coding4Fun.Phone.Controls;

using AutoBuddy.Models;
using System.Data.Linq;

namespace AutoBuddy
{
	public partial class CreateCar : PhoneApplicationPage
	{
		private string carImage = string.Empty;
		/// <summary>
		/// Parsed from the must query value, and false when parsing fails. It is sent on to the
		/// search page so the value survives the round trip.
		/// </summary>
		private bool doMust;

		public CreateCar()
		{
			InitializeComponent();
		}

		protected override void OnNavigatedTo(NavigationEventArgs e)
		{
			base.OnNavigatedTo(e);

			if (NavigationContext.QueryString != null && NavigationContext.QueryString.Count > 0)
			{
				if (NavigationContext.QueryString.Keys.Contains("must"))
				{
					if (bool.TryParse(NavigationContext.QueryString["must"], out doMust))
					{
						if (doMust)
						{
							var btn = ApplicationBar.Buttons[1] as ApplicationBarIconButton;
							btn.IsEnabled = false;
						}
					}
				}

				if (NavigationContext.QueryString.Keys.Contains("image"))
				{
					using (var isostore = IsolatedStorageFile.GetUserStoreForApplication())
					{
						// Only the file name travels in the query. If no file exists under temp,
						// carImage stays empty and SaveCar stores no picture.
						var tempPath = "temp\\" + NavigationContext.QueryString["image"];
						if (isostore.FileExists(tempPath))
						{
							using (var stream = isostore.OpenFile(tempPath, System.IO.FileMode.Open, System.IO.FileAccess.Read))
							{
								var img = new BitmapImage();
								img.SetSource(stream);
								this.viewCarImage.Source = img;

								this.carImage = NavigationContext.QueryString["image"];
							}
						}
					}
				}
			}
		}


		/// <summary>
		/// The optional action runs when the toast's Completed event fires, so navigation after a
		/// save waits until the toast has been shown for hidetime milliseconds.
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


		private void BackHome()
		{

			this.NavigationService.Navigate(new Uri("/MainPage.xaml", UriKind.Relative));
		}


		private void btnCreateCar_Click(object sender, EventArgs e)
		{
			var carName = this.tbCarName.Text;
			var carDesc = this.tbCarDesc.Text;
			var carDefault = this.cbCarDefault.IsChecked ?? false;
			if (string.IsNullOrEmpty(carName))
			{
				Alert("车辆名称不能为空");
				return;
			}

			var dbConn = new Database(Database.ConnectionString);
			// Names must match exactly to count as duplicates; a match stops the save before
			// anything is written.
			if (dbConn.Cars.Where(c => c.Name.Equals(carName)).Count() > 0)
			{
				Alert("车辆名称已存在");

				return;
			}

			if (carDefault)
			{
				if (dbConn.Cars.Where(c => c.IsDefault.Equals(true)).Count() > 0)
				{
					var tips = new MessagePrompt()
					{
						Title = "默认车辆已设定",
						Message = "是否替换默认车辆？",
						FontSize = 36,
						Background = new SolidColorBrush() { Color = Colors.Transparent },
						IsCancelVisible = true,
					};
					// This runs after the user closes the prompt. Ok takes the default flag from
					// the old car; any other result saves the new car as non-default.
					tips.Completed += (s, o) =>
					{
						if (o.PopUpResult == PopUpResult.Ok)
						{
							// The first default car found is cleared and submitted on this
							// connection before SaveCar inserts the new row through its own
							// Database instance.
							dbConn.Cars.Where(c => c.IsDefault.Equals(true)).FirstOrDefault().IsDefault = false;
							dbConn.SubmitChanges();

							SaveCar(carName, carDesc, carDefault);

							Alert("添加车辆成功", this.BackHome, 1000);
						}
						else
						{
							carDefault = false;

							SaveCar(carName, carDesc, carDefault);

							Alert("添加车辆成功", this.BackHome, 1000);
						}
					};
					tips.Show();
				}
				else
				{
					SaveCar(carName, carDesc, carDefault);

					Alert("添加车辆成功", this.BackHome, 1000);
				}
			}
			else
			{
				SaveCar(carName, carDesc, carDefault);

				Alert("添加车辆成功", this.BackHome, 1000);
			}
		}


		private void SaveCar(string name, string desc, bool def)
		{
			var dbConn = new Database(Database.ConnectionString);

			var newcar = new CarModel()
			{
				Name = name,
				Desc = desc,
				IsDefault = def,
				LastRefuelId = 0,
			};

			if (!string.IsNullOrEmpty(this.carImage))
			{
				using (var isostore = IsolatedStorageFile.GetUserStoreForApplication())
				{
					if (!isostore.DirectoryExists("carimage"))
					{
						isostore.CreateDirectory("carimage");
					}

					var tempPath = "temp\\" + this.carImage;
					var oriImage = new BitmapImage();
					using (var stream = isostore.OpenFile(tempPath, System.IO.FileMode.Open, System.IO.FileAccess.Read))
					{
						oriImage.SetSource(stream);
					}

					var oriWidth = oriImage.PixelWidth;
					var oriHeight = oriImage.PixelHeight;

					WriteableBitmap wb;
					// The aspect ratio is compared exactly with 4:3. For 1600x900 a 1200x900
					// region is kept from the top-left and the rest is cut off; only 4:3 images
					// are scaled whole.
					if (oriWidth * 90 > oriHeight * 120)
					{
						// For wider images, the full height is kept and the width is trimmed to
						// height times 4/3.
						wb = new WriteableBitmap(oriHeight * 120 / 90, oriHeight);
						wb.Render(new Image { Source = oriImage, Width = oriWidth, Height = oriHeight }, new TranslateTransform { X = 0, Y = 0 });
						wb.Invalidate();
					}
					else if (oriWidth * 90 < oriHeight * 120)
					{
						// For taller images, the full width is kept: a 900x1600 image keeps a
						// 900x675 region from the top.
						wb = new WriteableBitmap(oriWidth, oriWidth * 90 / 120);
						wb.Render(new Image { Source = oriImage, Width = oriWidth, Height = oriHeight }, new TranslateTransform { X = 0, Y = 0 });
						wb.Invalidate();
					}
					else
					{
						wb = new WriteableBitmap(oriImage);
					}

					// The cropped 4:3 region is scaled down to 120x90; a 1200x900 region shrinks
					// by a factor of ten.
					var resultImage = wb.Resize(120, 90, WriteableBitmapExtensions.Interpolation.Bilinear);

					using (var stream = isostore.CreateFile("carimage\\" + this.carImage))
					{
						// The arguments are orientation 0 and JPEG quality 79.
						resultImage.SaveJpeg(stream, 120, 90, 0, 79);
					}

					// The temp file is removed only after the resized copy has been written.
					isostore.DeleteFile(tempPath);
				}

				// Only the file name is stored; it is relative to the carimage folder.
				newcar.Image = this.carImage;
			}

			dbConn.Cars.InsertOnSubmit(newcar);
			dbConn.SubmitChanges();
		}


		private void btnCancel_Click(object sender, EventArgs e)
		{
			this.BackHome();
		}

		private void viewCarImage_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			// must is written with bool.ToString as True or False, which bool.TryParse accepts
			// when navigating back. The name is escaped so that & or = cannot break the query.
			this.NavigationService.Navigate(new Uri("/SearchCar.xaml?must=" + this.doMust + "&key=" + Uri.EscapeDataString(this.tbCarName.Text), UriKind.Relative));
		}
	}
}
