/*
 * Extension helpers used across the app: showing a toast for a string on the UI thread, turning a
 * byte count into a readable size, reading a stream fully into a byte array, and turning a
 * Xamarin.Forms color into a hex string.
 */
using System;
using System.IO;
using Xamarin.Forms;
using Talnodex.Theta.Interfaces;

namespace Talnodex.Theta.Helpers
{
    /// <summary>
    ///     Extensions Methods for many common types.
    /// </summary>
    public static class Extenstions
    {
        public static void ToToast(this string message, ToastNotificationType type = ToastNotificationType.Info, string title = null, float duration = 2.5f)
        {
            // The notifier is looked up and called inside the main-thread callback, so this method
            // returns before the toast is shown and can be called from any thread.
            Device.BeginInvokeOnMainThread(() =>
            {
                var dependencyService = DependencyService.Get<IToastNotifier>();
                // If no IToastNotifier is registered, the null-conditional call skips the toast
                // without an error. A null title becomes the upper-cased type name, so
                // ToastNotificationType.Info gives "INFO".
                dependencyService?.Notify(type, title ?? type.ToString().ToUpper(), message, TimeSpan.FromSeconds(duration));
            });
        }

        public static string ToDisplaySize(this long fileSize)
        {
            string[] units = new string[] { "B", "KB", "MB", "GB", "TB" };
            double frmSize = fileSize;
            int curUnit = 0;
            // Divides by 1024 until the value drops below 1024 or the last unit is reached. For
            // example, 1536 gives 1.5 and "1.50 KB", and 5 gives "5.00 B". Anything past the TB
            // range stays in TB. Negative input never enters the loop.
            while ((frmSize >= 1024) && (curUnit < units.Length - 1))
            {
                curUnit++;
                frmSize = frmSize / 1024;
            }
            // The number is formatted with the current culture, so the decimal separator can be a
            // comma.
            return string.Format("{0:0.00} {1}", frmSize, units[curUnit]); ;
        }

        /// <summary>
        ///     Copies the input stream to a byte array.
        ///     This may take time, do not use on UI thread.
        /// </summary>
        /// <param name="input">Input stream.</param>
        /// <returns>Byte array.</returns>
        public static byte[] ToBytes(this Stream input)
        {
            using (MemoryStream stream = new MemoryStream())
            {
                // CopyTo reads from the stream's current position to its end, so anything already
                // read is not included.
                input.CopyTo(stream);
                return stream.ToArray();
            }
        }


        /// <summary>
        ///     Converts color to hex. 
        /// </summary>
        /// <param name="color">The color to get the HEX value of.</param>
        /// <returns>The HEX string</returns>
        public static string ToHex(this Color color)
        {
            // The channels come out in alpha, red, green, blue order as lowercase pairs. Each 0..1
            // component is scaled to 0..255, so opaque red gives "ffff0000".
            return String.Format("{0:x2}{1:x2}{2:x2}{3:x2}", Convert.ToInt32(color.A * 255), Convert.ToInt32(color.R * 255), Convert.ToInt32(color.G * 255), Convert.ToInt32(color.B * 255));
        }
    }
}
