/*
 * Supplies the theme colors: a default primary pair, plus a base and a darker shade for each tool,
 * which AppContext picks by page type. ToPdf, Merge, Compress and Flatten share green. Crop,
 * Fetch, Delete, Rotate and Reorder share blue, and the two Extract tools share red. Lock and
 * Unlock reuse the default grey values.
 */
using Xamarin.Forms;

namespace Talnodex.Theta
{
    public class ColorEx
    {
        public static string PrimaryHex = "#546E7A";
        public static string PrimaryDarkHex = "#29434E";

        /// <summary>
        /// Parsed from PrimaryHex on each read, so assigning a new hex string changes the default
        /// color immediately. The per-tool fields below are parsed only once, when the class
        /// initializes.
        /// </summary>
        public static Color Primary
        {
            get{ return Color.FromHex (PrimaryHex);}
        }

        public static Color PrimaryDark
        {
            get{ return Color.FromHex (PrimaryDarkHex);}
        }

        /// <summary>
        /// Each tool's dark shade is about 80% of its base in every channel. For example, 0x0F,
        /// 0x9D and 0x58 (15, 157, 88) times 0.8 round to 12, 126 and 70, which gives 0x0C7E46.
        /// </summary>
        public static Color ToPdfColor = Color.FromHex("#0F9D58");
        public static Color ToPdfColorDark = Color.FromHex("#0C7E46");
        
        public static Color MergeColor = Color.FromHex("#0F9D58");
        public static Color MergeColorDark = Color.FromHex("#0C7E46");

        public static Color CompressColor = Color.FromHex("#0F9D58");
        public static Color CompressColorDark = Color.FromHex("#0C7E46");

        public static Color FlattenColor = Color.FromHex("#0F9D58");
        public static Color FlattenColorDark = Color.FromHex("#0C7E46");

        public static Color CropColor = Color.FromHex("#039BE5");
        public static Color CropColorDark = Color.FromHex("#027CB7");
        
        public static Color FetchColor = Color.FromHex("#039BE5");
        public static Color FetchColorDark = Color.FromHex("#027CB7");

        public static Color DeleteColor = Color.FromHex("#039BE5");
        public static Color DeleteColorDark = Color.FromHex("#027CB7");

        public static Color RotateColor = Color.FromHex("#039BE5");
        public static Color RotateColorDark = Color.FromHex("#027CB7");

        public static Color ReorderColor = Color.FromHex("#039BE5");
        public static Color ReorderColorDark = Color.FromHex("#027CB7");
        
        public static Color ExtractTextColor = Color.FromHex("#FF1744");
        public static Color ExtractTextColorDark = Color.FromHex("#CC1236");

        public static Color ExtractImageColor = Color.FromHex("#FF1744");
        public static Color ExtractImageColorDark = Color.FromHex("#CC1236");
        
        public static Color LockColor = Color.FromHex("#546E7A");
        public static Color LockColorDark = Color.FromHex("#29434E");

        public static Color UnlockColor = Color.FromHex("#546E7A");
        public static Color UnlockColorDark = Color.FromHex("#29434E");
    }
}
