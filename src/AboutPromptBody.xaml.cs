/*
 * Fills the about prompt's text blocks after the XAML loads, reading the description and author
 * from the app's attributes through PhoneHelper.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Coding4Fun.Phone.Controls.Data;

namespace AutoBuddy
{
    public partial class AboutPromptBody : UserControl
    {
        public AboutPromptBody()
        {
            // Must run first so that AppDesc, AppAuthor and AppWebsite exist before their text is
            // set.
            InitializeComponent();
            AppDesc.Text = PhoneHelper.GetAppAttribute("Description");
            AppAuthor.Text = "作者：" + PhoneHelper.GetAppAttribute("Author");
            AppWebsite.Text = "网站：blog.sample-site.example";
        }
    }
}
