/*
 * Defines the menu's tools, the actions offered on a file, and the observable tile model bound to
 * each tool. Each MenuItem setter goes through SetProperty, which stores the value and raises
 * PropertyChanged only when it differs from the stored one.
 */
namespace Talnodex.Theta.Models
{
    /// <summary>
    /// MainMenu is pinned to 0 and the rest count up, so ToPdf is 1 and Unlock is 12; inserting or
    /// reordering members shifts these numbers.
    /// </summary>
    public enum MenuItemEnum
    {
		MainMenu = 0,
		ToPdf,
		Merge,
		Compress,
		Flatten,
		Fetch,
		Delete,
		Rotate,
		Reorder,
        ExtractText,
		ExtractImage,
		Lock,
		Unlock
    }
	public enum OptionCommand
	{
		Open,
		Share,
		Detail,
		Rename,
		Delete,
		Retry
	}

    /// <summary>
    /// A tool's tile on the menu and its purchase and last-use state, kept as JSON in
    /// Settings.MenuItems. The timer refresh changes loaded tiles in place, so every value notifies.
    /// </summary>
    public class MenuItem : MvvmHelpers.ObservableObject
    {
        /// <summary>
        /// Colours are kept as strings rather than Color values.
        /// </summary>
        string _icon, _foreground, _text, _group, _purchasedColor, _timerText, _timerColor;
        MenuItemEnum _name;
        bool _isItemPurchased, _isTimerVisible;
        /// <summary>
        /// Defaults to DateTime.MinValue until assigned.
        /// </summary>
        System.DateTime _lastUsed;

        public string Icon { get => _icon; set => SetProperty(ref _icon, value); }
        public MenuItemEnum Name { get => _name; set => SetProperty(ref _name, value); }
        public string Foreground { get => _foreground; set => SetProperty(ref _foreground, value); }
        public string Text { get => _text; set => SetProperty(ref _text, value); }
        public string Group { get => _group; set => SetProperty(ref _group, value); }
        public bool IsItemPurchased { get => _isItemPurchased; set => SetProperty(ref _isItemPurchased, value); }
        public string PurchasedColor { get => _purchasedColor; set => SetProperty(ref _purchasedColor, value); }
        public bool IsTimerVisible { get => _isTimerVisible; set => SetProperty(ref _isTimerVisible, value); }
        public string TimerText { get => _timerText; set => SetProperty(ref _timerText, value); }
        public string TimerColor { get => _timerColor; set => SetProperty(ref _timerColor, value); }
        public System.DateTime LastUsed { get => _lastUsed; set => SetProperty(ref _lastUsed, value); }
    }
}
