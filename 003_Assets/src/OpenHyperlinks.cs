/*
 * Gives a TextMeshPro text clickable, hover-colored <link> tags, using the IDs id_0, id_1 and
 * id_2. OnPointerClick finds the clicked link and opens a URL chosen by system language, the app
 * language setting or the IsChinaSku flag. LateUpdate hit-tests the mouse every frame and recolors
 * link character vertices. hoverIndex records the link under the mouse, and exitIndex records the
 * link still painted that must be restored. Colors are kept as 0xRRGGBB integers and converted
 * with ToColor whenever a character is painted.
 */
using TMPro;
using VRMeeting;
using UnityEngine;
using UnityEngine.EventSystems;

[RequireComponent(typeof(TextMeshProUGUI))]
public class OpenHyperlinks : MonoBehaviour, IPointerClickHandler
{
    /// <summary>
    /// Packed 0xRRGGBB values, not Color32, so they go through ToColor at each use.
    /// </summary>
    private readonly int hoverColor = 0xFFFFFF;
    private readonly int normalColor = 0xD5E2F2;

    [SerializeField] private TextMeshProUGUI pTextMeshPro;
    [SerializeField] private Camera pCamera;

    /// <summary>
    /// Last link found under the mouse, or -1. A matching index lets LateUpdate skip repainting.
    /// </summary>
    private int hoverIndex = -1;
    /// <summary>
    /// Link still in hover color that must be reset, or -1 if none.
    /// </summary>
    private int exitIndex = -1;
    public void Start()
    {
        // The camera comes from the enclosing Canvas. A null worldCamera leaves pCamera null,
        // which disables both clicks and hover.
        pCamera = gameObject.GetComponentInParent<Canvas>().worldCamera;
    }

    /// <summary>
    /// Example: 0xABCDEF splits into R=0xAB, G=0xCD, B=0xEF, with alpha fixed at 0xFF.
    /// </summary>
    private Color32 ToColor(int HexVal)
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

        // Uses Input.mousePosition and returns -1 when the point misses every link.
        var linkIndex = TMP_TextUtilities.FindIntersectingLink(pTextMeshPro, Input.mousePosition, pCamera);

        if (linkIndex != -1)
        { // was a link clicked?
            // The ID checked below is the value written inside the <link="..."> tag.
            TMP_LinkInfo linkInfo = pTextMeshPro.textInfo.linkInfo[linkIndex];

            switch (linkInfo.GetLinkID())
            {
                case "id_0":
                    Debug.Log("[OpenHyperlinks::OnPointerClick] id_0");
                    // Simplified Chinese is checked first, because IsLanguageChinese is also true
                    // for ChineseSimplified.
                    if (IsLanguageChineseSimplified())
                    {
                        Application.OpenURL(VRMeeting.UrlUtils.BraribexAccountTermsCHS);
                    }
                    else if (IsLanguageChinese())
                    {
                        Application.OpenURL(VRMeeting.UrlUtils.BraribexAccountTermsCHT);
                    }
                    else
                    {
                        Application.OpenURL(VRMeeting.UrlUtils.BraribexAccountTermsEN);
                    }

                    break;
                case "id_1":
                    Debug.Log("[OpenHyperlinks::OnPointerClick] id_1");
                    // For id_1 only the app language string decides. "zh-TW" picks the CHT URL and
                    // every other value keeps EN.
                    string url = UrlUtils.ViveVRTermsOfUseEN;
                    if (PDSSettingsUtils.GetLanguage() == "zh-TW")
                    {
                        url = UrlUtils.ViveVRTermsOfUseCHT;
                    }
                    
                    Application.OpenURL(url);
                    break;
                case "id_2":
                    Debug.Log("[OpenHyperlinks::OnPointerClick] id_2");
                    // The China SKU flag overrides the language-based choice for this link.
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
                default:
                    Debug.Log("[OpenHyperlinks::OnPointerClick] ================= No link! ===================");
                    break;
            }
        }
    }

    // Hover effects methods
    private void LateUpdate()
    {
        if (null == pCamera)
            return;

        var linkIndex = TMP_TextUtilities.FindIntersectingLink(pTextMeshPro, Input.mousePosition, pCamera);

        if (linkIndex != -1)
        {
            // The mouse is still on the same link, so nothing changes.
            if (hoverIndex == linkIndex)
                return;

            // Switching directly between links resets the old one before the new one is painted.
            if (exitIndex != -1)
                OnPointerExit();

            hoverIndex = linkIndex;
            exitIndex = linkIndex;
            OnPointerEnter(linkIndex);
        }
        else
        {
            hoverIndex = -1;

            if (exitIndex != -1)
                OnPointerExit();
        }
    }

    /// <summary>
    /// Paints all visible characters of the link by writing the hover color into the four vertex
    /// colors of each quad.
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
                // A character's vertex colors live in the mesh of its material reference, which
                // may differ between characters of one link.
                var vertices = pTextMeshPro.textInfo.meshInfo[meshIndex].colors32;
                var c = ToColor(hoverColor);
                if (charInfo.isVisible)
                {
                    vertices[vertexIndex] = c;
                    vertices[vertexIndex + 1] = c;
                    vertices[vertexIndex + 2] = c;
                    vertices[vertexIndex + 3] = c;
                }
            }

            // Pushes the edited vertex colors to the mesh so the change appears.
            pTextMeshPro.UpdateVertexData(TMP_VertexDataUpdateFlags.All);
        }
    }

    /// <summary>
    /// Callers must make sure exitIndex is not -1; LateUpdate checks before calling.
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
            var c = ToColor(normalColor);
            if (charInfo.isVisible)
            {
                vertices[vertexIndex] = c;
                vertices[vertexIndex + 1] = c;
                vertices[vertexIndex + 2] = c;
                vertices[vertexIndex + 3] = c;
            }
        }

        pTextMeshPro.UpdateVertexData(TMP_VertexDataUpdateFlags.All);
        // Resetting to -1 records that no link needs restoring.
        exitIndex = -1;
    }

    private bool IsLanguageChinese()
    {
        // Matches any of the three Chinese system language values.
        return Application.systemLanguage == SystemLanguage.Chinese || Application.systemLanguage == SystemLanguage.ChineseSimplified ||
               Application.systemLanguage == SystemLanguage.ChineseTraditional;
    }

    private bool IsLanguageChineseSimplified()
    {
        return Application.systemLanguage == SystemLanguage.ChineseSimplified;
    }
}
