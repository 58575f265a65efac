/*
 * Handler for a long press on a list row, passed its item.
 */
namespace Talnodex.Theta.Renderers.ListView
{
    public delegate void ListViewLongClicked(object sender, object item);
}
