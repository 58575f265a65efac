/*
 * The two sizes a floating action button can be drawn at.
 */
namespace Talnodex.Theta.Renderers.View
{
    public enum FloatingActionButtonSize
    {
        Normal,
        Mini
    }
}
