namespace VRMeeting
{
    // Languages the live captions can be shown in (the speaking language can also be detected automatically).
    public enum CaptionLanguageCode
    {
        /// <summary>
        /// Turned into SDK locales by CaptionUtils.LocaleMapping before reaching the SDK.
        /// </summary>
        en_US,
        zh_TW,
        zh_CN,
        de_DE,
        fr_FR,
        ja_JP,
        ko_KR,
        es_ES
    }
}
