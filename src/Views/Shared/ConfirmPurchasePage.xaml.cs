/*
 * Shows a popup offering the current product either as an in-app purchase or after a four-hour
 * wait since it was last used, with the localized price on the button. Tapping the button connects
 * to the billing service and buys the product named by AppContext. On success it marks the product
 * purchased, broadcasts a Purchased message, closes the popup and reloads purchases. The attempt
 * is then sent to the view model with device and app details, and the billing connection is closed
 * afterwards.
 */
using System;
using System.Threading.Tasks;
using Talnodex.Theta.Animations;
using Talnodex.Theta.IAP;
using Talnodex.Theta.Interfaces;
using FormsToolkit;
using Plugin.DeviceInfo;
using Plugin.InAppBilling;
using Plugin.InAppBilling.Abstractions;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Talnodex.Theta.Views.Shared
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ConfirmPurchasePage : Rg.Plugins.Popup.Pages.PopupPage
    {
        private async void Purchase_OnClicked(object sender, EventArgs e)
        {
            try
            {
                //connect
                var connected = await CrossInAppBilling.Current.ConnectAsync(ItemType.InAppPurchase);
                // Returning here still runs the finally block, so the connection is closed, but
                // the Dispose call at the end of the method is skipped.
                if (!connected)
                {
                    await DisplayAlert("Connectivity Error", "Unable to connect to the internet.", "OK");
                    return;
                }

                //try to purchase
                var purchase = await CrossInAppBilling.Current.PurchaseAsync(AppContext.CurrentProductId, ItemType.InAppPurchase, "payload", new IAPVerify());
                // A null result counts as a failed purchase, and the attempt is still logged below
                // with false as its outcome.
                if (purchase == null)
                {
                    await DisplayAlert("Error", "Failed to make the purchase", "OK");
                }
                else
                {
                    // The flag is set before the Purchased message goes out, so subscribers that
                    // read AppContext see the product as bought.
                    AppContext.IsCurrentProductPurchased = true;
                    await OnPurchaseCompleted();
                    await IAPServices.LoadPurchased();
                }

                //Log the purchase to the server
                IDevice device = DependencyService.Get<IDevice>();
                await AppContext.CurrentViewModel.InsertPurchase(CrossDeviceInfo.Current.Platform.ToString(), CrossDeviceInfo.Current.Id, CrossDeviceInfo.Current.Model, CrossDeviceInfo.Current.Version, device.PackageName, device.VersionCode.ToString(), AppContext.CurrentProductId, purchase != null);
            }
            catch (Exception ex)
            {
                // Any exception skips the server log and shows its own message.
                await DisplayAlert("Error", ex.Message, "OK");
            }
            finally
            {
                try
                {
                    // Errors while disconnecting are ignored so they cannot replace the earlier
                    // result or alert.
                    await CrossInAppBilling.Current.DisconnectAsync();
                }
                catch (Exception)
                {
                }
            }

            CrossInAppBilling.Dispose();
        }

        private async Task OnPurchaseCompleted()
        {
            MessagingService.Current.SendMessage("Purchased", AppContext.CurrentProductId);
            await PopupNavigation.PopAsync();
        }

        public ConfirmPurchasePage()
        {
            InitializeComponent();
            var product = AppContext.CurrentProduct;
            
            //Calculate the remaining time
            var timeSpan = TimeSpan.FromHours(4) - (DateTime.UtcNow - AppContext.CurrentProductLastUsed);

            //format the text
            FormattedString fs = new FormattedString();
            fs.Spans.Add(new Span {Text = "Purchase "});
            fs.Spans.Add(new Span {Text = product.Name.Replace("(PDF Tool Ultimate)","").Trim() + " ", FontAttributes = FontAttributes.Bold });
            fs.Spans.Add(new Span { Text = "once and have your conversion within seconds" });
            fs.Spans.Add(new Span { Text = Environment.NewLine + "or" + Environment.NewLine});
            // Only the Hours and Minutes parts are shown: if the product was last used 1 h 30 min
            // ago, 4 h minus that gives 2 h 30 min, shown as "2 hours, 30 minutes".
            fs.Spans.Add(new Span { Text = "Wait for: " + timeSpan.Hours + " hours, " + timeSpan.Minutes + " minutes" });

            //Set the body pf the popup
            lblText.FormattedText = fs;

            //Set the product price
            btnPurchase.Text = "Purchase (" + product.LocalizedPrice + ")";
        }
    }
}
