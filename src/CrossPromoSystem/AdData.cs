using System;

namespace CrossPromoSystem
{
    /// <summary>
    /// One cross-promo entry of the promo list, as AdInfoLoader parses it: the promoted app, its
    /// video and, for the BIG entry, the button colours.
    /// </summary>
    [Serializable]
    public class AdData
    {
        public string Id;
        public CROSS_TYPE Type;
        public string LanguageCode;
        public string Name;
        public string AppUrl;
        public string PackageName;
        public string VideoUrl;
        public string CallToAction;
        public string BtnColor;
        public string BtnTxtColor;
        public string[] Title;

        public bool VideoLoaded;
        public string LocalVideoPath;
    }
}
