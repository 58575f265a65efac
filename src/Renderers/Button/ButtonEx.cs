namespace Talnodex.Theta.Renderers.Button
{
    /// <summary>
    /// The popups' flat button; its look comes from the platform's renderer.
    /// </summary>
    public class ButtonEx : Xamarin.Forms.Button
    {
    }
}
