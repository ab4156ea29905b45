using System.Windows;

namespace Meltazo {
	//----------------------------------
	// Interaction logic for Info_Popup
	public partial class InfoPopup : Window {
		//----------------------------------
		// Constructor
		public InfoPopup(string szInfoTitle, string szInfoText) {
			// InitializeComponent must run first so the named controls exist before their text is
			// set.
			this.InitializeComponent();
			// Owner must be set before the window is shown; it lets CenterOwner place the popup
			// over the main window and keeps it above it.
			this.Owner = Application.Current.MainWindow;
			lblInfoTitle.Content = szInfoTitle;
			txtInfoMessage.Text = szInfoText;
		}
		//----------------------------------
		// Event click
		private void btnClose_Click(object sender, RoutedEventArgs e) {
			this.Close();
		}
	} // End class InfoPopup
} // End namespace Meltazo
