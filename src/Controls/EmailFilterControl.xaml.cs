using System.Windows;
using System.Windows.Controls;

namespace AutoMate.Plugins.Email.UI.Controls
{
	/// <summary>
	/// Interaction logic for EmailFilterControl.xaml
	/// </summary>
	public partial class EmailFilterControl : UserControl
	{
		/// <summary>
		/// Filter fields that depend on the server choice are driven by these flags; ShowBody
		/// starts false, so the body filter is opt-in.
		/// </summary>
		public static readonly DependencyProperty ShowBodyProperty = 
			DependencyProperty.Register("ShowBody", typeof(bool), typeof(EmailFilterControl), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.None));
		
		/// <summary>
		/// The read-state filter's IsEnabled. Starts true, so the filter is enabled until the server
		/// panel reports POP, which keeps no read flag, by passing false.
		/// </summary>
		public static readonly DependencyProperty DisableHasBeenReadProperty =
			DependencyProperty.Register("DisableHasBeenRead", typeof(bool), typeof(EmailFilterControl), new FrameworkPropertyMetadata(true, FrameworkPropertyMetadataOptions.None));

		public bool ShowBody
		{
			get { return (bool)GetValue(ShowBodyProperty); }
			set { SetValue(ShowBodyProperty, value); }
		}

		public bool DisableHasBeenRead
		{
			get { return (bool)GetValue(DisableHasBeenReadProperty); }
			set { SetValue(DisableHasBeenReadProperty, value); }
		}

		public EmailFilterControl()
		{
			InitializeComponent();
		}
	}
}
