/*
 * Mirrors shared web content onto a screen renderer and draws a cursor on it for each laser pen
 * that hits it. OnWebViewMaterialUpdate either shows the shared material or falls back to an
 * overlay message on a black background. Cursors are kept in a dictionary keyed by laser pen
 * instance id. Each one is created on its first hit in this view's display group, hidden on a miss
 * or on a hit in another group, and destroyed by the destroy event. The public handlers take bus
 * event objects and are subscribed from outside this class.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using VRMeeting.Events.WebView;
using VRMeeting.Events.LaserPen;
using SmartLocalization;

namespace VRMeeting.Menu
{
    public class WebViewMirrorMenuView : MenuView
    {

        /// <summary>
        /// Tint written to the _Color property of each new cursor's material.
        /// </summary>
        [SerializeField] Color color = new Color32(255, 132, 000, 255);
        [SerializeField] protected GameObject displayBlackBackground;
        [SerializeField] private MeshFilter displayScreenMesh;
        [SerializeField] private MeshRenderer displayScreen;
        [SerializeField] private GameObject mirrorCursorPrefab;
        [SerializeField] private GameObject overlayMessage;
        [SerializeField] private GameObject isOwnerOverlayMessage;
        [SerializeField] private TextMeshPro noInputHintText;
        [SerializeField] private TextMeshPro presentingHintText;

        /// <summary>
        /// Keyed by laserPenInstanceId; entries are added only in CreateMirrorCursor and removed
        /// only in OnLaserPenDestroy.
        /// </summary>
        private Dictionary<int, GameObject> MirrorCursors = new Dictionary<int, GameObject>();
        /// <summary>
        /// Only cursor events tagged with this group place a cursor on this view.
        /// </summary>
        private readonly MirrorCursorDisplayGroup.DisplayGroupTag displayGroupTag = MirrorCursorDisplayGroup.DisplayGroupTag.WebView;


        public void ChangeLanguage()
        {
            // Each hint text is optional, so a prefab may leave either reference empty.
            if (noInputHintText != null)
            {
                noInputHintText.text = LanguageManager.Instance.GetTextValue("\u200B\u200B\u200BSTRING_WEBVIEW_NOINPUT");
            }
            if (presentingHintText != null)
            {
                presentingHintText.text = LanguageManager.Instance.GetTextValue("\u200BSTRING_MIRROR_CURRENTLY_SHARING");
            }

        }
        public void OnWebViewMaterialUpdate(WebViewMaterialUpdatedEvent theEvent)
        {
            // A null event and a null material give the same "no content" state: screen hidden,
            // overlay and black background shown, owner overlay hidden. On a valid material the
            // owner overlay is left as it was.
            if (theEvent == null)
            {
                displayScreen.enabled = false;
                overlayMessage.SetActive(true);
                isOwnerOverlayMessage.SetActive(false);
                displayBlackBackground.SetActive(true);
            }
            else
            {
                if (theEvent.shareMaterial == null)
                {
                    displayScreen.enabled = false;
                    overlayMessage.SetActive(true);
                    isOwnerOverlayMessage.SetActive(false);
                    displayBlackBackground.SetActive(true);
                    return;
                }
                // Update Material.
                displayScreen.sharedMaterial = theEvent.shareMaterial;
                displayScreen.enabled = true;
                overlayMessage.SetActive(false);
                displayBlackBackground.SetActive(false);
            }
        }

        public void SetIsOwnerOverlayActive(bool active)
        {
            isOwnerOverlayMessage.SetActive(active);
        }

        /// <summary>
        /// Creates a cursor parented to this view and registers it under the given id.
        /// Dictionary.Add throws on a duplicate key, and the only caller reaches this after a
        /// failed lookup. Reading Renderer.material gives this cursor its own material instance, so
        /// the tint affects it alone. The cursor starts inactive so the caller can position it
        /// before showing it.
        /// </summary>
        private GameObject CreateMirrorCursor(int guid, string userName)
        {
            GameObject mirrorcursorgo = Instantiate(mirrorCursorPrefab);
            mirrorcursorgo.transform.SetParent(this.transform);
            mirrorcursorgo.GetComponent<Renderer>().material.SetColor("_Color", color);
            mirrorcursorgo.SetActive(false);
            MirrorCursors.Add(guid, mirrorcursorgo);
            mirrorcursorgo.GetComponent<MirrorCursorController>().SetUserName(userName);
            return mirrorcursorgo;
        }

        public void OnLaserPenDestroy(DestroyMirrorCursorEvent theEvent)
        {
            GameObject outMirrorCursor = null;
            // The entry is removed even when its object is already gone, so a later hit with the
            // same id builds a new cursor.
            if (MirrorCursors.TryGetValue(theEvent.laserPenInstanceId, out outMirrorCursor))
            {
                if (outMirrorCursor != null)
                {
                    Destroy(outMirrorCursor);
                }
                MirrorCursors.Remove(theEvent.laserPenInstanceId);
            }
        }

        public void OnMirrorLaserPenCursorEvent(MirrorLaserPenCursorEvent theEvent)
        {
            GameObject outMirrorCursor = null;

            if (!theEvent.isHit)
            {
                // Turn off existing cursor
                if (MirrorCursors.TryGetValue(theEvent.laserPenInstanceId, out outMirrorCursor))
                {
                    outMirrorCursor.SetActive(false);
                }
            }
            else
            {
                // If screenGo has been destroyed but OnMirrorLaserPenCursorEvent not yet removed, abandon.
                if (displayScreen.gameObject == null)
                {
                    return;
                }

                // Hit belongs to another display group: turn off the existing cursor on this view
                if (theEvent.mirrorCursorGroup != displayGroupTag)
                {
                    if (MirrorCursors.TryGetValue(theEvent.laserPenInstanceId, out outMirrorCursor))
                    {
                        outMirrorCursor.SetActive(false);
                    }
                    return;
                }

                // Instantiate my cursor and update cursor
                if (!MirrorCursors.TryGetValue(theEvent.laserPenInstanceId, out outMirrorCursor))
                {
                    outMirrorCursor = CreateMirrorCursor(theEvent.laserPenInstanceId, theEvent.userName);
                }

                // World-space size of the screen: each axis of the mesh's local bounds multiplied
                // by the lossy scale on that axis.
                Vector3 displayScreenSizeUV = new Vector3(
                    displayScreenMesh.mesh.bounds.size.x * displayScreenMesh.gameObject.transform.lossyScale.x,
                    displayScreenMesh.mesh.bounds.size.y * displayScreenMesh.gameObject.transform.lossyScale.y,
                    displayScreenMesh.mesh.bounds.size.z * displayScreenMesh.gameObject.transform.lossyScale.z
                    );

                // Maps the texture coordinate to world space, taking texcoord (0.5,0.5) as the
                // screen transform's position. For example, texcoord (0.75,0.5) on a 2-unit-wide
                // screen gives 0.25 × 2 = 0.5 units along the screen's right axis. The cursor is
                // then offset 0.01 along the screen's negative forward axis.
                outMirrorCursor.transform.position = displayScreen.gameObject.transform.position
                        + (theEvent.texcoord.x - 0.5f) * displayScreenSizeUV.x * displayScreen.gameObject.transform.right
                        + (theEvent.texcoord.y - 0.5f) * displayScreenSizeUV.y * displayScreen.gameObject.transform.up
                        - displayScreen.gameObject.transform.forward * 0.01f;
                if (theEvent.isHit)
                {
                    // Activated only after the position is set, so the cursor never appears at a
                    // stale spot.
                    outMirrorCursor.SetActive(true);
                }
            }

        }
    }
}
