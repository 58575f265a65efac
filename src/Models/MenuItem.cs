namespace Talnodex.Theta.Models
{
    /// <summary>
    /// MainMenu is explicitly 0; the rest follow in order, so reordering changes their numeric
    /// values.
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
	/// <summary>
	/// Actions offered on a file entry; Retry pairs with the failed FileStatus values.
	/// </summary>
	public enum OptionCommand
	{
		Open,
		Share,
		Detail,
		Rename,
		Delete,
		Retry
	}
}
