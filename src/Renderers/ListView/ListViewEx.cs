namespace Talnodex.Theta.Renderers.ListView
{
    /// <summary>
    /// A Forms ListView that can hide its scroll bars and also reports a long press on a row; the
    /// platform's renderer calls SendItemLongClicked.
    /// </summary>
    public class ListViewEx : Xamarin.Forms.ListView
    {
        public bool VerticalScrollBarEnabled { get; set; } = true;
        public bool HorizontalScrollBarEnabled { get; set; } = true;

        public event ListViewLongClicked ItemLongClicked;

        public void SendItemLongClicked(object item)
        {
            ItemLongClicked?.Invoke(this, item);
        }
    }
}
