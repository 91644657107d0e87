/*
 * Exposes language, caption, speaking and keyboard settings as properties that read and write
 * PDSSettingsUtils on each access. The model holds no state, so values are never cached between
 * calls. LiveCaption is the only read-only property, and it asks CaptionManager instead of the
 * settings store. Keyboard layouts share one integer bit mask, which the Zhuyin and Pinyin
 * properties test and change one flag at a time.
 */
using UnityEngine;
using VRMeeting.Events.Sticky;

namespace VRMeeting.Menu
{
    public class PDSLanguageSettingsMenuModel
    {
        public string LanguageCode
        {
            get
            {
                return PDSSettingsUtils.GetLanguage();
            }
            set
            {
                PDSSettingsUtils.SaveLanguage(value);
            }
        }

        public bool LiveCaption
        {
            get
            {
                // CaptionManager may not exist yet; in that case live caption counts as off
                // instead of throwing.
                if (null == CaptionManager.instance)
                {
                    return false;
                }

                return CaptionManager.instance.IsCaptionUiOpened();
            }
        }

        public string StickyNoteLanguageCode
        {
            get
            {
                return PDSSettingsUtils.GetStickyLanguage();
            }
            set
            {
                PDSSettingsUtils.SaveStickyLanguage(value);
            }
        }

        public string CaptionLanguageCode
        {
            get
            {
                return PDSSettingsUtils.GetCaptionLanguage();
            }
            set
            {
                // The caption and speaking setters pass true as a second argument to their save
                // calls, unlike the LanguageCode and StickyNoteLanguageCode setters.
                PDSSettingsUtils.SaveCaptionLanguage(value, true);
            }
        }

        public int CaptionMode
        {
            get
            {
                return PDSSettingsUtils.GetCaptionMode();
            }
            set
            {
                PDSSettingsUtils.SaveCaptionMode(value, true);
            }
        }

        public int CaptionFontSize
        {
            get
            {
                return PDSSettingsUtils.GetCaptionFontSize();
            }
            set
            {
                PDSSettingsUtils.SaveCaptionFontSize(value, true);
            }
        }

        public string SpeakingLanguageCode
        {
            get
            {
                return PDSSettingsUtils.GetSpeakingLanguage();
            }
            set
            {
                PDSSettingsUtils.SaveSpeakingLanguage(value, true);
            }
        }

        ~PDSLanguageSettingsMenuModel()
        {
        }

        public bool KeyboardZhuyinEnabled
        {
            get
            {
                // Tests one bit of the saved mask, so both Chinese layouts can be on together. For
                // example, a mask holding both the Zhuyin and Pinyin flags makes this property and
                // KeyboardPinyinEnabled both true.
                return (PDSSettingsUtils.GetKeyboardLanguage() & (int)SavedData.KeyboardLanguageType.ChineseZhuyin) > 0 ? true : false;
            }
            set
            {
                // True adds the flag and false removes it; only the Zhuyin flag is passed, so no
                // other layout is named in either call.
                if (value)
                {
                    PDSSettingsUtils.AddKeyboardLanguage(SavedData.KeyboardLanguageType.ChineseZhuyin);
                }
                else
                {
                    PDSSettingsUtils.RemoveKeyboardLanguage(SavedData.KeyboardLanguageType.ChineseZhuyin);
                }
            }
        }

        public bool KeyboardPinyinEnabled
        {
            get
            {
                return (PDSSettingsUtils.GetKeyboardLanguage() & (int)SavedData.KeyboardLanguageType.ChinesePinyin) > 0 ? true : false;
            }
            set
            {
                if (value)
                {
                    PDSSettingsUtils.AddKeyboardLanguage(SavedData.KeyboardLanguageType.ChinesePinyin);
                }
                else
                {
                    PDSSettingsUtils.RemoveKeyboardLanguage(SavedData.KeyboardLanguageType.ChinesePinyin);
                }
            }
        }
    }
}
