/*
 * Persists the app's user and lock preferences as strongly typed static properties over
 * AppSettings, each under a fixed string key. Every getter supplies a default that is returned
 * until a value has been stored under that key, and every setter adds or overwrites the stored
 * value. Other code reads and writes these properties directly, with no call order required.
 */
using Plugin.Settings;
using Plugin.Settings.Abstractions;

namespace Talnodex.Theta.Helpers
{
	/// <summary>
	/// This is the Settings static class that can be used in your Core solution or in any
	/// of your client applications. All settings are laid out the same exact way with getters
	/// and setters. 
	/// </summary>
	public static partial class Settings
	{
		/// <summary>
		/// Reads as "SELL" until another value is stored.
		/// </summary>
		public static string TransactionType
		{
			get
			{
				return AppSettings.GetValueOrDefault("TransactionType", "SELL");
			}
			set
			{
				AppSettings.AddOrUpdateValue("TransactionType", value);
			}
		}

		/// <summary>
		/// Reads as "FREE" until another value is stored.
		/// </summary>
		public static string SubscriptionType
		{
			get
			{
				return AppSettings.GetValueOrDefault("SubscriptionType", "FREE");
			}
			set
			{
				AppSettings.AddOrUpdateValue("SubscriptionType", value);
			}
		}

		public static string Name
		{
			get
			{
				return AppSettings.GetValueOrDefault("Name", "");
			}
			set
			{
				AppSettings.AddOrUpdateValue("Name", value);
			}
		}

        public static string Email
        {
            get
            {
                return AppSettings.GetValueOrDefault("Email", "");
            }
            set
            {
                AppSettings.AddOrUpdateValue("Email", value);
            }
        }

        /// <summary>
        /// Held as plain text under the "Password" key; reads as an empty string until set.
        /// </summary>
        public static string Password
		{
			get
			{
				return AppSettings.GetValueOrDefault("Password", "");
			}
			set
			{
				AppSettings.AddOrUpdateValue("Password", value);
			}
		}

		/// <summary>
		/// Defaults to the "$" symbol until another value is stored.
		/// </summary>
		public static string Currency
		{
			get
			{
				return AppSettings.GetValueOrDefault("Currency", "$");
			}
			set
			{
				AppSettings.AddOrUpdateValue("Currency", value);
			}
		}

		public static string Currencies
		{
			get
			{
				return AppSettings.GetValueOrDefault("Currencies", "");
			}
			set
			{
				AppSettings.AddOrUpdateValue("Currencies", value);
			}
		}

		/// <summary>
		/// Returns double.MinValue while nothing is stored, so an unset fee can be told apart from
		/// a stored zero.
		/// </summary>
		public static double OneTimeFeeAmount
		{
			get
			{
				return AppSettings.GetValueOrDefault("OneTimeFeeAmount", double.MinValue);
			}
			set
			{
				AppSettings.AddOrUpdateValue("OneTimeFeeAmount", value);
			}
		}

        /// <summary>
        /// Defaults to true, so the app counts as locked until false is explicitly stored.
        /// </summary>
        public static bool IsLocked
        {
            get
            {
                return AppSettings.GetValueOrDefault("IsLocked", true);
            }
            set
            {
                AppSettings.AddOrUpdateValue("IsLocked", value);
            }
        }

        /// <summary>
        /// Reads as an empty string until a PIN is stored.
        /// </summary>
        public static string LockPin
		{
			get
			{
				return AppSettings.GetValueOrDefault("LockPin", "");
			}
			set
			{
				AppSettings.AddOrUpdateValue("LockPin", value);
			}
		}
    }
}
