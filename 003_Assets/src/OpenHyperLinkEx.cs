/*
 * Makes the <link> tags inside a TextMeshPro text clickable and hover-highlighted. A click
 * hit-tests the mouse against the text's links, then maps the link ID to a URL. The URL is chosen
 * by the VRMeeting.Version.IsChinaSku flag and by the system or app language, and is opened with
 * Application.OpenURL. Every frame LateUpdate runs the same hit test and recolors link characters
 * through their vertex colors. It paints the hovered link with hoverColor and restores the
 * previous one with normalColor, tracking this in hoverIndex and exitIndex. Click and hover both
 * do nothing until pCamera is set, which Start takes from the parent Canvas.
 */
using TMPro;
using VRMeeting;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

[RequireComponent(typeof(TextMeshProUGUI))]
public class OpenHyperLinkEx : MonoBehaviour, IPointerClickHandler
{
    /// <summary>
    /// ToColor is static because a C# field initializer cannot call an instance method.
    /// </summary>
    [SerializeField] private Color32 hoverColor = ToColor(0x49C8E8);
    [SerializeField] private Color32 normalColor = ToColor(0xD5E2F2);

    [SerializeField] private TextMeshProUGUI pTextMeshPro;
    [SerializeField] private Camera pCamera;

    /// <summary>
    /// Index into textInfo.linkInfo of the link under the mouse on the last frame, or -1 when none.
    /// </summary>
    private int hoverIndex = -1;
    /// <summary>
    /// Index of the link currently painted in hoverColor that still has to be restored, or -1 when
    /// nothing needs restoring.
    /// </summary>
    private int exitIndex = -1;
    public void Start()
    {
        // GetComponentInParent also searches this object itself. This replaces any camera set in
        // the Inspector. If the Canvas has no worldCamera, pCamera stays null and both
        // OnPointerClick and LateUpdate return at once.
        pCamera = gameObject.GetComponentInParent<Canvas>().worldCamera;
    }

    /// <summary>
    /// Unpacks a 0xRRGGBB integer into an opaque color. For example, 0x123456 gives R=0x12, G=0x34,
    /// B=0x56 and alpha 0xFF. Bits above the low 24 are masked away.
    /// </summary>
    private static Color32 ToColor(int HexVal)
    {
        byte R = (byte) ((HexVal >> 16) & 0xFF);
        byte G = (byte) ((HexVal >> 8) & 0xFF);
        byte B = (byte) ((HexVal >> 0) & 0xFF);
        return new Color32(R, G, B, 0xFF);
    }
    public void OnPointerClick(PointerEventData eventData)
    {
        if (null == pCamera)
            return;

        // The hit test uses Input.mousePosition rather than eventData.position. It returns an
        // index into textInfo.linkInfo, or -1 when the point is on no link.
        var linkIndex = TMP_TextUtilities.FindIntersectingLink(pTextMeshPro, Input.mousePosition, pCamera);

        if (linkIndex != -1)
        { // was a link clicked?
            TMP_LinkInfo linkInfo = pTextMeshPro.textInfo.linkInfo[linkIndex];

            // GetLinkID returns the ID written in the tag, e.g. <link="id_privacy">, so these
            // cases must match the IDs used in the text.
            switch (linkInfo.GetLinkID())
            {
                case "id_sync_home":
                    Debug.Log("[OpenHyperLinkEx::OnPointerClick] Home");
                    Application.OpenURL(VRMeeting.UrlUtils.SyncHomePageUrl);
                    break;
                case "id_privacy":
                    Debug.Log("[OpenHyperLinkEx::OnPointerClick] Privacy");
                    // The China SKU flag takes precedence over language. Simplified Chinese must
                    // be tested before IsLanguageChinese, because that helper also returns true
                    // for ChineseSimplified.
                    if (VRMeeting.Version.IsChinaSku)
                    {
                        Application.OpenURL(VRMeeting.UrlUtils.PrivacyCHSVFB);
                    }
                    else
                    {
                        if (IsLanguageChineseSimplified())
                        {
                            Application.OpenURL(VRMeeting.UrlUtils.PrivacyCHS);
                        }
                        else if (IsLanguageChinese())
                        {
                            Application.OpenURL(VRMeeting.UrlUtils.PrivacyCHT);
                        }
                        else
                        {
                            Application.OpenURL(VRMeeting.UrlUtils.PrivacyEN);
                        }
                    }
                    break;
                case "id_terms_use":
                    Debug.Log("[OpenHyperLinkEx::OnPointerClick] Terms use");
                    string url = UrlUtils.ViveVRTermsOfUseEN;
                    // The English URL is the default, and the app language string "zh-TW" swaps in
                    // the CHT one. The China SKU check comes after it, so on that SKU the CN URL
                    // wins even when the language is zh-TW.
                    if (PDSSettingsUtils.GetLanguage() == "zh-TW")
                    {
                        url = UrlUtils.ViveVRTermsOfUseCHT;
                    }

                    if (VRMeeting.Version.IsChinaSku)
                    {
                        url = UrlUtils.ViveVRTermsOfUseCN;
                    }
                    
                    Application.OpenURL(url);
                    break;
                case "id_addendum":
                    Debug.Log("[OpenHyperLinkEx::OnPointerClick] Addendum");
                    if (VRMeeting.Version.IsChinaSku)
                    {
                        Application.OpenURL(VRMeeting.UrlUtils.ViverseBusinessAddendumCN);
                    }
                    else
                    {
                        Application.OpenURL(VRMeeting.UrlUtils.ViverseBusinessAddendumWW);
                    }
                    break;
                case "id_usage_tracking":
                    Debug.Log("[OpenHyperLinkEx::OnPointerClick] Usage tracking");
                    if (VRMeeting.Version.IsChinaSku)
                    {
                        Application.OpenURL(VRMeeting.UrlUtils.UsageTrackingPrivacyCN);
                    }
                    else
                    {
                        Application.OpenURL(VRMeeting.UrlUtils.UsageTrackingPrivacy);
                    }
                    break;
                default:
                    // Links whose ID matches no case are only logged; nothing is opened.
                    Debug.Log("[OpenHyperLinkEx::OnPointerClick] ================= No link! ===================");
                    break;
            }
        }
    }

    // Hover effects methods
    private void LateUpdate()
    {
        if (null == pCamera)
            return;

        // The hit test runs every frame, so hover follows the mouse without needing pointer-enter
        // or exit events for each link.
        var linkIndex = TMP_TextUtilities.FindIntersectingLink(pTextMeshPro, Input.mousePosition, pCamera);

        if (linkIndex != -1)
        {
            // The same link is still hovered, so it returns early rather than rewriting vertex
            // colors every frame.
            if (hoverIndex == linkIndex)
                return;

            // Moving straight from one link to another restores the old link first. For example,
            // if link 2 is painted and the mouse reaches link 5, OnPointerExit recolors link 2 and
            // sets exitIndex to -1. Then both indices become 5 and link 5 is painted.
            if (exitIndex != -1)
                OnPointerExit();

            hoverIndex = linkIndex;
            exitIndex = linkIndex;
            OnPointerEnter(linkIndex);
        }
        else
        {
            // Clearing hoverIndex means re-entering the same link later counts as a new hover and
            // paints it again.
            hoverIndex = -1;

            if (exitIndex != -1)
                OnPointerExit();
        }
    }

    /// <summary>
    /// Walks the link's character range and writes hoverColor into the four vertex colors of each
    /// character's quad. An index of -1 is ignored.
    /// </summary>
    public void OnPointerEnter(int linkIndex)
    {
        if (linkIndex != -1)
        {
            TMP_LinkInfo linkInfo = pTextMeshPro.textInfo.linkInfo[linkIndex];
            for (var i = 0; i < linkInfo.linkTextLength; i++)
            {
                var charIndex = linkInfo.linkTextfirstCharacterIndex + i;
                var charInfo = pTextMeshPro.textInfo.characterInfo[charIndex];
                var meshIndex = charInfo.materialReferenceIndex;
                var vertexIndex = charInfo.vertexIndex;
                // Each character takes its colors32 array from the mesh of its own material, since
                // characters of one link can be spread over several sub-meshes.
                var vertices = pTextMeshPro.textInfo.meshInfo[meshIndex].colors32;
                var c = hoverColor;
                // Characters that are not visible, such as spaces, have no quad of their own, so
                // writing at their vertexIndex is skipped.
                if (charInfo.isVisible)
                {
                    vertices[vertexIndex] = c;
                    vertices[vertexIndex + 1] = c;
                    vertices[vertexIndex + 2] = c;
                    vertices[vertexIndex + 3] = c;
                }
            }

            // Edits to colors32 only reach the screen once UpdateVertexData uploads them to the
            // mesh.
            pTextMeshPro.UpdateVertexData(TMP_VertexDataUpdateFlags.All);
        }
    }

    /// <summary>
    /// Indexes linkInfo with exitIndex, so it needs exitIndex to be a valid link index. LateUpdate
    /// checks for -1 before every call.
    /// </summary>
    public void OnPointerExit()
    {
        TMP_LinkInfo linkInfo = pTextMeshPro.textInfo.linkInfo[exitIndex];
        for (var i = 0; i < linkInfo.linkTextLength; i++)
        {
            var charIndex = linkInfo.linkTextfirstCharacterIndex + i;
            var charInfo = pTextMeshPro.textInfo.characterInfo[charIndex];
            var meshIndex = charInfo.materialReferenceIndex;
            var vertexIndex = charInfo.vertexIndex;
            var vertices = pTextMeshPro.textInfo.meshInfo[meshIndex].colors32;
            var c = normalColor;
            if (charInfo.isVisible)
            {
                vertices[vertexIndex] = c;
                vertices[vertexIndex + 1] = c;
                vertices[vertexIndex + 2] = c;
                vertices[vertexIndex + 3] = c;
            }
        }

        pTextMeshPro.UpdateVertexData(TMP_VertexDataUpdateFlags.All);
        // Marks that nothing is painted any more, so later frames do not restore the same link
        // again.
        exitIndex = -1;
    }

    private bool IsLanguageChinese()
    {
        // True for any of the three Chinese system languages, including Simplified.
        return Application.systemLanguage == SystemLanguage.Chinese || Application.systemLanguage == SystemLanguage.ChineseSimplified ||
               Application.systemLanguage == SystemLanguage.ChineseTraditional;
    }

    private bool IsLanguageChineseSimplified()
    {
        // True only for ChineseSimplified, which lets callers split Simplified from the other
        // Chinese values.
        return Application.systemLanguage == SystemLanguage.ChineseSimplified;
    }
}
