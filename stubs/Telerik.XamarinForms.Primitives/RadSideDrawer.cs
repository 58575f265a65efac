// Stand-in for Telerik's RadSideDrawer (not served): a Forms view that shows its main content and
// holds its drawer content, length, fade and open state; setting IsOpen raises DrawerOpening, or
// DrawerClosed, as the drawer would. Nothing is animated.
using System;
using Xamarin.Forms;

namespace Telerik.XamarinForms.Primitives
{
    public enum SideDrawerLocation { Left, Right, Top, Bottom }

    public enum SideDrawerTransitionType { Fade, Push, Reveal, ReverseSlideOut, ScaleUp, SlideAlong, SlideInOnTop }

    public class RadSideDrawer : ContentView
    {
        bool _isOpen;
        View _drawerContent;

        public View MainContent
        {
            get => Content;
            set => Content = value;
        }

        public View DrawerContent
        {
            get => _drawerContent;
            set
            {
                _drawerContent = value;
                if (value != null)
                    SetInheritedBindingContext(value, BindingContext);
            }
        }

        public SideDrawerLocation DrawerLocation { get; set; }
        public SideDrawerTransitionType DrawerTransitionType { get; set; }
        public double DrawerLength { get; set; }
        public double DrawerTransitionFadeOpacity { get; set; }

        public bool IsOpen
        {
            get => _isOpen;
            set
            {
                if (_isOpen == value)
                    return;
                if (value)
                    DrawerOpening?.Invoke(this, EventArgs.Empty);
                _isOpen = value;
                if (!value)
                    DrawerClosed?.Invoke(this, EventArgs.Empty);
            }
        }

        public event EventHandler DrawerOpening;
        public event EventHandler DrawerClosed;

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            if (_drawerContent != null)
                SetInheritedBindingContext(_drawerContent, BindingContext);
        }
    }
}
