namespace Talnodex.Theta.IAP
{
    /// <summary>
    /// The store's product id of each tool, and of the purchase that removes the ads.
    /// </summary>
    public static class IAPConstants
    {
        public const string RemoveAds = "remove_ads";
        public const string ToPdf = "to_pdf";
        public const string Merge = "merge";
        public const string Compress = "compress";
        public const string Flatten = "flatten";
        public const string Fetch = "fetch";
        public const string Delete = "delete";
        public const string Rotate = "rotate";
        public const string Reorder = "reorder";
        public const string ToText = "to_text";
        public const string ToImage = "to_image";
        public const string Lock = "lock";
        public const string Unlock = "unlock";
    }
}
