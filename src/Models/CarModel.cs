/*
 * LINQ to SQL entity for a car row. Each mapped column write is wrapped in change notifications,
 * so the DataContext can track the edit and bound UI can refresh. Image holds only a file name.
 * ImageView turns that name into a bitmap by opening it under the carimage folder of isolated
 * storage, or returns a bundled default picture when no name is set. EditBtn is an unmapped UI
 * flag that raises only PropertyChanged.
 */
using System;
using System.Data.Linq.Mapping;
using System.Data.Linq;
using System.Windows.Media.Imaging;
using System.IO.IsolatedStorage;
using System.Windows.Media;
using Coding4Fun.Phone.Controls.Data;

namespace AutoBuddy.Models
{
    [Table]
    public class CarModel : INotifyPropertyBase
    {
        /// <summary>
        /// Row version column that LINQ to SQL fills and checks for optimistic concurrency on
        /// update.
        /// </summary>
        [Column(IsVersion = true)]
        private Binary version;

        private int _id;

        private string _name;

        private string _desc;

        private bool _isDefault;

        /// <summary>
        /// Holds a refuel row's Id by value only; no association is declared here, so the link
        /// holds only as long as the code that sets it keeps it.
        /// </summary>
        private int _lastRefuelId;

        private string _image;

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
                    // Changing is raised before the write and Changed after it, so listeners see
                    // the old value first and the new one second.
                    NotifyPropertyChanging("Id");
                    _id = value;
                    NotifyPropertyChanged("Id");
                }
            }
        }

        [Column]
        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                if (_name != value)
                {
                    NotifyPropertyChanging("Name");
                    _name = value;
                    NotifyPropertyChanged("Name");
                }
            }
        }

        [Column]
        public string Desc
        {
            get
            {
                return _desc;
            }
            set
            {
                if (_desc != value)
                {
                    NotifyPropertyChanging("Desc");
                    _desc = value;
                    NotifyPropertyChanged("Desc");
                }
            }
        }

        [Column]
        public bool IsDefault
        {
            get
            {
                return _isDefault;
            }
            set
            {
                if (_isDefault != value)
                {
                    NotifyPropertyChanging("IsDefault");
                    _isDefault = value;
                    NotifyPropertyChanged("IsDefault");
                }
            }
        }

        [Column]
        public int LastRefuelId
        {
            get
            {
                return _lastRefuelId;
            }
            set
            {
                if (_lastRefuelId != value)
                {
                    NotifyPropertyChanging("LastRefuelId");
                    _lastRefuelId = value;
                    NotifyPropertyChanged("LastRefuelId");
                }
            }
        }

        [Column]
        public string Image
        {
            get
            {
                return _image;
            }
            set
            {
                // Unlike the other setters there is no equality check, so assigning the same name
                // still raises both notifications.
                NotifyPropertyChanging("Image");
                _image = value;
                NotifyPropertyChanged("Image");
            }
        }

        public ImageSource ImageView
        {
            get
            {
                // Null or empty means no stored picture; the relative URI points at the image
                // packaged with the app.
                if (String.IsNullOrEmpty(this.Image)) {
                    return new BitmapImage(new Uri("/Images/CarImage.jpg", UriKind.Relative));
                }

                BitmapImage bitmap = new BitmapImage();
                using (IsolatedStorageFile isolatedFile = IsolatedStorageFile.GetUserStoreForApplication())
                {
                    // FileMode.Open throws if the named file is missing, so Image must name a file
                    // already saved under carimage.
                    using (IsolatedStorageFileStream isolatedFileStream = isolatedFile.OpenFile("carimage\\" + this.Image, System.IO.FileMode.Open, System.IO.FileAccess.Read))
                    {
                        // SetSource is called while the stream is open, before the using blocks
                        // dispose it and the store.
                        bitmap.SetSource(isolatedFileStream);
                    }
                }
                return bitmap;
            }
        }

        /// <summary>
        /// This property has no Column attribute, so it is never stored and raises no Changing
        /// event.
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
    }
}
