/*
 * Exports a generated avatar to a VRM file at runtime and loads that file back next to the
 * original for comparison. Start prepares the exporter component, an importer and the export
 * settings, falling back to a settings asset under Resources. BindAvatar then finds an avatar in
 * the scene and makes it the export root. With autoExport on, a coroutine exports, waits until the
 * exporter reports a VRM result, and imports the last exported file at importOffset. The Is
 * properties let callers check state before using the public export and import steps.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using VRAvatar;
using VRAvatar.AvatarCreator;

namespace VRAvatar.VRMAvatar
{
    public class TestRuntimeExportVRM : MonoBehaviour
    {
        [Header("Export Setting")]
        [SerializeField] AvatarVRMExportSettings exportSettings;
        [SerializeField] string outputPath = "VRM_Export";
        [SerializeField] bool autoExport = true;
        /// <summary>
        /// World position given to the reloaded VRM model, 0.5 units along x by default.
        /// </summary>
        [SerializeField] Vector3 importOffset = new Vector3(0.5f, 0f ,0f);

        [Header("Debug Information")]
        [SerializeField] GameObject avatarObj;
        [SerializeField] AvatarVRMExporter vrmExporter;
        [SerializeField] AvatarVRMImporter vrmImporter;
        [SerializeField] GameObject vrmAvatarObj;

        void Start()
        {
            // Reuses an exporter already attached to this object and adds one only when none is
            // present.
            vrmExporter = gameObject.GetComponent<AvatarVRMExporter>();
            if (vrmExporter == null)
            {
                vrmExporter = gameObject.AddComponent<AvatarVRMExporter>();
            }

            vrmImporter = new AvatarVRMImporter();

            if(exportSettings == null)
            {
                // If this load also fails, exportSettings stays null, SetupAvatar returns early
                // and IsReadyToExport reports false.
                exportSettings = Resources.Load<AvatarVRMExportSettings>("VRM/AvatarVRMExportSettings");
                if(exportSettings == null)
                {
                    Debug.LogError("AvatarVRMExportSettings not found!!");
                }
            }
        }

        void SetupAvatar(AvatarBase avatarBase)
        {
            if (exportSettings == null)
                return;

            avatarObj = avatarBase.gameObject;
            if (avatarObj != null)
            {
                // ExportAvatar passes these same settings on, so setting Root here decides which
                // object gets written.
                exportSettings.Root = avatarObj;
            }

            if (autoExport)
            {
                StartCoroutine(AutoExportCoroutine());
            }
        }

        public void BindAvatar()
        {
            // Takes the first AvatarBase Unity finds; with several avatars in the scene, nothing
            // here picks a specific one.
            var avatarBase = FindObjectOfType<AvatarBase>();
            if (avatarBase != null)
            {
                Debug.Log("[AvatarVRMExporter] Bind Avatar");
                SetupAvatar(avatarBase);
            }
        }

        public void ExportAvatar()
        {
            Debug.Log("[AvatarVRMExporter] Export to VRM Avatar");

            // Any model from an earlier import is destroyed before exporting again, so the next
            // import does not leave two reloaded copies.
            if (vrmAvatarObj != null)
            {
                Destroy(vrmAvatarObj);
                vrmAvatarObj = null;
            }

            vrmExporter.ExportAvatar(exportSettings, outputPath, isAssetMode:false);
        }

        public void ImportAvatar()
        {
            Debug.Log("[AvatarVRMExporter] Import VRM Avatar");

            // Loads whatever file the exporter last wrote, so a successful ExportAvatar has to
            // come first.
            vrmImporter.ImportAvatar(vrmExporter.LastExportFileName, OnLoaded);
        }

        void OnLoaded(GameObject model, List<Renderer> meshList)
        {
            Debug.Log("[AvatarVRMExporter] VRM model loaded");
            vrmAvatarObj = model;
            vrmAvatarObj.transform.position = importOffset;
        }

        public bool IsReadyToExport
        {
            get
            {
                return exportSettings != null;
            }
        }

        public bool IsAvatarExist
        {
            get
            {
                return avatarObj != null;
            }
        }

        public bool IsVRMAvatarExist
        {
            get
            {
                return vrmExporter != null && vrmExporter.IsVRMAvatarExist();
            }
        }

        IEnumerator AutoExportCoroutine()
        {
            if (vrmExporter == null)
                yield break;

            // Polls once per frame until SetupAvatar has stored the avatar, then exports and polls
            // again until the exporter reports a VRM avatar before importing it.
            while (avatarObj == null)
                yield return null;

            ExportAvatar();
            while (!vrmExporter.IsVRMAvatarExist())
                yield return null;

            ImportAvatar();
        }
    }
}
