/*
 * Abstracts device access: brightness and its mode, app version and package, orientation, status
 * bar colour, and closing the app.
 */
using Xamarin.Forms;

namespace Talnodex.Theta.Interfaces
{
	public interface IDevice
	{
		int Brightness { get; set; }
		int BrightnessMode { get; set; }
		int VersionCode { get; }
		string VersionName { get; }
		string PackageName { get; }
		DeviceOrientations Orientation { get; }
		void SetStatusBarColor(Color color);
		void Close();
	}

	public enum DeviceOrientations
	{
		Undefined,
		Landscape,
		Portrait
	}
}
