/*
 * A small dialog window: its web button passes the "website" resource string to Process.Start, and
 * its OK button closes the window.
 */
using System.Diagnostics;
using System.Windows;

namespace ImageEncrypt
{
	/// <summary>
	/// Interaction logic for About.xaml
	/// </summary>
	public partial class About : Window
	{
		public About()
		{
			this.InitializeComponent();
		}

        private void ButtonWeb_Click(object sender, RoutedEventArgs e)
        {
            // TryFindResource searches this window's resources and then the application's; the
            // `as` cast gives null if the resource is missing or is not a string.
            Process.Start(this.TryFindResource("website") as string);
        }

        private void ButtonOK_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
