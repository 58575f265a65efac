using Syncfusion.ListView.XForms;
using Xamarin.Forms;

namespace Talnodex.Theta.Host
{
    /// <summary>
    /// Opens the app as the phone does, shows the menu screen on the console, and ends. The app keeps
    /// its files and settings in THETA_APP_DIR, or else in the user's local application data.
    /// </summary>
    public static class Program
    {
        public static string AppFolder =>
            Environment.GetEnvironmentVariable("THETA_APP_DIR") is string folder && folder.Length > 0
                ? folder
                : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Talnodex.Theta");

        public static void Main()
        {
            var phone = Phone.Start(AppFolder);
            phone.WaitForMenu();
            Console.Write(phone.MenuScreen());
        }

        /// <summary>Waits until the menu has its tiles and the countdown has run once.</summary>
        public static void WaitForMenu(this Phone phone)
        {
            Phone.WaitUntil(() => phone.Menu.ViewModel.MenuItems.Count > 0);
            Thread.Sleep(1200);
        }

        /// <summary>What the menu screen shows: each group with its tiles, each tile's countdown or purchased mark.</summary>
        public static string MenuScreen(this Phone phone) => Phone.MainLoop.Invoke(() =>
        {
            var text = new System.Text.StringBuilder(phone.Menu.Title + Environment.NewLine);
            foreach (var group in phone.Menu.FindByName<SfListView>("lvMainItems").Groups())
            {
                text.AppendLine(group.Key?.ToString());
                foreach (Models.MenuItem tile in group)
                    text.AppendLine($"  {tile.Text}{(tile.IsItemPurchased ? "  [purchased]" : "")}{(tile.IsTimerVisible ? "  " + tile.TimerText : "")}");
            }
            return text.ToString();
        }).Result;
    }
}
