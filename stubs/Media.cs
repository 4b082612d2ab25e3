// Stand-in for the Silverlight image types that CarModel.ImageView returns
// (System.Windows.Media.ImageSource, System.Windows.Media.Imaging.BitmapImage). Nothing is drawn
// or decoded here.
using System;
using System.IO;

namespace System.Windows.Media
{
    public abstract class ImageSource
    {
    }
}

namespace System.Windows.Media.Imaging
{
    public class BitmapImage : ImageSource
    {
        public BitmapImage()
        {
        }

        public BitmapImage(Uri uriSource)
        {
        }

        public void SetSource(Stream streamSource)
        {
            streamSource.CopyTo(Stream.Null);
        }
    }
}
