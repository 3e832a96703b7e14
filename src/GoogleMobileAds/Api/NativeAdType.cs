namespace GoogleMobileAds.Api {
    /// <summary>
    /// Denotes a native ad layout type.
    /// </summary>
    public enum NativeAdType {
        /// <summary>
        /// The custom template native ad layout type. Developers create their 
        /// own native ad layout (see also <see cref= "GoogleMobileAds.Api.NativeExpressAdView"/>).
        /// through a template ID.
        /// </summary>
        CustomTemplate,
    }
}
