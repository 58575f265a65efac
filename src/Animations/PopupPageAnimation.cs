/*
 * Defines a centred popup animation that enters from 1.2 scale over 400 ms and exits toward 0.8
 * scale over 300 ms.
 */
using Rg.Plugins.Popup.Animations;
using Rg.Plugins.Popup.Enums;
using Xamarin.Forms;

namespace Talnodex.Theta.Animations
{
	public class PopupPageAnimation : ScaleAnimation
	{
		public PopupPageAnimation()
		{
			this.PositionIn = MoveAnimationOptions.Center;
			this.PositionOut = MoveAnimationOptions.Center;
			this.ScaleIn = 1.2;
			this.ScaleOut = 0.8;
			this.DurationIn = 400;
			this.DurationOut = 300;
			this.EasingIn = Easing.SinOut;
			this.EasingOut = Easing.SinIn;
			this.HasBackgroundAnimation = true;
		}
	}
}
