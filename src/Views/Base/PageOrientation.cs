/*
 * The two orientations a page can take, landscape or portrait.
 */
namespace Talnodex.Theta.Views.Base
{
    public enum PageOrientation
    {
        Landscape,
        Portrait
    }
}
