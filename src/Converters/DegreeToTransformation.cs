/*
 * Two XAML value converters turn a bound value into the transformation list that an FFImageLoading
 * image applies, one rotating by a number of degrees and one tinting with a colour. Both always
 * return a list, empty when there is nothing to apply, and neither supports binding back.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using FFImageLoading.Transformations;
using Xamarin.Forms;

namespace Talnodex.Theta.Converters
{
	public class DegreeToTransformation : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			var transformations = new List<FFImageLoading.Work.ITransformation>();
			if (value != null)
			{
				// Accepts any value System.Convert can turn into a double, such as 90 or the
				// string "90"; a string that is not a number throws.
				var degree = System.Convert.ToDouble(value);
				transformations.Add(new RotateTransformation(degree, true, true));
			}
			return transformations;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotSupportedException("ConvertBack");
		}
	}

	/// <summary>
	/// Converts a Color or hex string into a solid tint transformation list; any other value falls
	/// back to Color.Default, which yields an empty list, so the image is shown untinted.
	/// </summary>
	public class TintColorToTransformation : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			var transformations = new List<FFImageLoading.Work.ITransformation>();
			var color = Color.Default;
			if (value is Color)
			{
				color = (Color)value;
			}
			else if (value is string)
			{
				color = Color.FromHex((string)value);
			}
			if (color.IsDefault)
				return transformations;

			// Scales each 0–1 channel to 0–255 with banker's rounding, so 0.5 gives 128, since
			// 127.5 rounds to the even neighbour.
			int red = System.Convert.ToInt32(color.R * 255);
			int green = System.Convert.ToInt32(color.G * 255);
			int blue = System.Convert.ToInt32(color.B * 255);
			int alpha = System.Convert.ToInt32(color.A * 255);

			transformations.Add(new TintTransformation(red, green, blue, alpha) { EnableSolidColor = true });

			return transformations;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotSupportedException("ConvertBack");
		}
	}
}
