/*
 * Declares a view model that adds nothing to AlphaBaseViewModel.
 */
using Syncfusion.SfImageEditor.XForms;

namespace Talnodex.Theta.ViewModels
{
    public class CropViewModel : AlphaBaseViewModel
    {
        public CropViewModel()
        {
        }
    }
}
