using System;
using Xamarin.Forms;

namespace Talnodex.Theta.Renderers.View
{
    /// <summary>
    /// The round action button of the tool pages. The platform's renderer draws it and calls
    /// SendClicked when it is tapped.
    /// </summary>
    public class FloatingActionButtonView : Xamarin.Forms.View
    {
        public string ImageName { get; set; }
        public Color ColorNormal { get; set; }
        public Color ColorPressed { get; set; }
        public Color ColorRipple { get; set; }
        public FloatingActionButtonSize Size { get; set; }

        public event EventHandler Clicked;

        public void SendClicked()
        {
            Clicked?.Invoke(this, EventArgs.Empty);
        }
    }
}
