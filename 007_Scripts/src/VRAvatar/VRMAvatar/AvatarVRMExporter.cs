using System;
using System.IO;
using UniGLTF;
using UnityEngine;
using VRM;
using VRMShaders;

namespace VRAvatar.VRMAvatar
{
    /// <summary>
    /// Exports a generated avatar to a .vrm file at runtime
    /// </summary>
    public class AvatarVRMExporter : MonoBehaviour
    {
        private static readonly string TAG = typeof(AvatarVRMExporter).Name;

        /// <summary>
        /// Full path of the last exported file (empty before the first export)
        /// </summary>
        public string LastExportFileName { get; private set; } = string.Empty;

        /// <param name="settings">Avatar root and meta to export</param>
        /// <param name="outputPath">Output folder, relative to the data folder unless rooted</param>
        /// <param name="isAssetMode">Write under the project assets (editor) instead of the persistent data folder</param>
        public void ExportAvatar(AvatarVRMExportSettings settings, string outputPath, bool isAssetMode = false)
        {
            // Without a root nothing is written and LastExportFileName keeps its previous value.
            if (settings == null || settings.Root == null)
            {
                Debug.LogError("[" + TAG + "::ExportAvatar] No avatar to export.");
                return;
            }

            // A null path writes straight into the base folder.
            string folder = outputPath ?? string.Empty;
            if (!Path.IsPathRooted(folder))
            {
                // A rooted path is used as given. Otherwise the base is the project's data folder
                // in asset mode, or the persistent data folder.
                folder = Path.Combine(isAssetMode ? Application.dataPath : Application.persistentDataPath, folder);
            }

            try
            {
                // Does nothing when the folder already exists.
                Directory.CreateDirectory(folder);

                // The meta must be set first, since the exporter reads it from the root's VRMMeta
                // component.
                SetupMeta(settings);
                ExportingGltfData data = VRMExporter.Export(new GltfExportSettings(), settings.Root, new RuntimeTextureSerializer());
                byte[] bytes = data.ToGlbBytes();

                // Local time to the second. Two exports of the same root within one second get the
                // same name, and the second overwrites the first.
                string fileName = Path.Combine(folder, settings.Root.name + "_" + DateTime.Now.ToString("yyyyMMddHHmmss") + ".vrm");
                File.WriteAllBytes(fileName, bytes);
                LastExportFileName = fileName;
                Debug.Log("[" + TAG + "::ExportAvatar] Exported " + bytes.Length + " bytes to " + fileName);
            }
            catch (Exception ex)
            {
                // Any failure in folder creation, export or writing is only logged.
                // LastExportFileName still holds the previous path.
                Debug.LogError("[" + TAG + "::ExportAvatar] Export failed: " + ex.Message);
            }
        }

        /// <summary>
        /// Whether the last exported file exists
        /// </summary>
        public bool IsVRMAvatarExist()
        {
            // False before the first export, and also when that file has since been removed.
            return !string.IsNullOrEmpty(LastExportFileName) && File.Exists(LastExportFileName);
        }

        // The exporter reads the meta from the root's VRMMeta component
        private void SetupMeta(AvatarVRMExportSettings settings)
        {
            VRMMeta vrmMeta = settings.Root.GetComponent<VRMMeta>();
            if (vrmMeta == null)
            {
                // The added component stays on the root after the export.
                vrmMeta = settings.Root.AddComponent<VRMMeta>();
            }
            if (vrmMeta.Meta == null)
            {
                // The new meta object lives only in memory and is not saved as an asset.
                vrmMeta.Meta = ScriptableObject.CreateInstance<VRMMetaObject>();
            }
            vrmMeta.Meta.Title = settings.Title;
            vrmMeta.Meta.Version = settings.Version;
            vrmMeta.Meta.Author = settings.Author;
            vrmMeta.Meta.ContactInformation = settings.ContactInformation;
            vrmMeta.Meta.Reference = settings.Reference;
            vrmMeta.Meta.ExporterVersion = VRMExporter.ExporterVersion;
        }
    }
}
