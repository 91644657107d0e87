/*
 * Speech language codes and VFB resource kinds; auto and Automatic share value zero, so en_US is
 * one.
 */
namespace VRMeeting
{
    public enum SpeakingLanguageCode
    {
        auto,
        Automatic = auto,
        en_US,
        zh_TW,
        zh_CN,
        de_DE,
        fr_FR,
        ja_JP,
        ko_KR,
        ar_SA,
        es_ES
    }

    public enum VFBResourceType
    {
        None = 0,
        Picture,
        Video,
        PPT,
        PDF,
        WebPage,
        Desktop,
        Whiteboard,
        threeDModel
    }
}
