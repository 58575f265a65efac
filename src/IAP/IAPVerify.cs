/*
 * Validator passed to GetPurchasesAsync in LoadPurchased. VerifyPurchase always completes with
 * true, whatever data or signature it gets, so every purchase the store returns is accepted.
 */
using Plugin.InAppBilling.Abstractions;
using System.Threading.Tasks;

namespace Talnodex.Theta.IAP
{
	public class IAPVerify : IInAppBillingVerifyPurchase
	{
		private const string key1 = "YOUR_PUBLIC_KEY_PART_1";
		private const string key2 = "YOUR_PUBLIC_KEY_PART_2";
		private const string key3 = "YOUR_PUBLIC_KEY_PART_3";

		public Task<bool> VerifyPurchase(string signedData, string signature, string productId = null, string transactionId = null)
		{
			return Task.FromResult(true);
		}
	}
}
