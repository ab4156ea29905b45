using System;
using System.Windows;

using CTSoundCore;

namespace Meltazo {
	//----------------------------------
	// Start of the program: joins the device's events to the main window
	public class App : Application {
		//----------------------------------
		// Entry point
		[STAThread]
		public static void Main() {
			App app = new App();
			app.MainWindow = new Window { Title = "Meltazo" };
			EventMonitor eventMonitor = new EventMonitor();
			// Device events arrive on the device's thread; the popup is made on the window's.
			eventMonitor.CallbackHandler += eventInfo => app.Dispatcher.BeginInvoke(new Action(() =>
				new InfoPopup("Device event", "Feature " + eventInfo.eventData.callbackParam.featureId
					+ ", parameter " + eventInfo.eventData.callbackParam.paramId.ToString("X")).ShowDialog()));
			SoundCore.RegisterCallback(eventMonitor);
			app.Run(app.MainWindow);
		}
	} // End class App
} // End namespace Meltazo
