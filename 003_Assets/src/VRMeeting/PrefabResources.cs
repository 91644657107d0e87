using UnityEngine;

namespace VRMeeting
{
    // The prefabs that the code loads from Resources by path, registered where the project's Resources folder would hold
    // them, each a template in its plainest working form (see PrefabTemplates).
    public static class PrefabResources
    {
        // The viewer mode's state canvases (VRMeeting2DMenuManager.LoadCanvasByStatus), by canvas name: its components.
        private static readonly string[][] StateCanvases =
        {
            new[] { "SelectVRNonVRModeStateCanvas", "SelectVRNonVRModeStateCanvasController" },
            new[] { "LogoStateCanvas", "LogoStateCanvasController" },
            new[] { "WelcomeStateCanvas", "WelcomeStateCanvasController" },
            new[] { "MobileWelcomeStateCanvas", "WelcomeStateCanvasController" },
            new[] { "LoadPersonalResourceStateCanvas", "LoadPersonalResourceStateCanvasController" },
            new[] { "MobileLoadPersonalResourceStateCanvas", "LoadPersonalResourceStateCanvasController" },
            new[] { "IpadLoadPersonalResourceStateCanvas", "LoadPersonalResourceStateCanvasController" },
            new[] { "ReleaseNoteStateCanvas", "ReleaseNoteStateCanvasController" },
            new[] { "MobileReleaseNoteStateCanvas", "ReleaseNoteStateCanvasController" },
            new[] { "IpadReleaseNoteStateCanvas", "ReleaseNoteStateCanvasController" },
            new[] { "LanguageSelectionStateCanvas", "LanguageSelectionStateCanvasController" },
            new[] { "MobileLanguageSelectionStateCanvas", "LanguageSelectionStateCanvasController" },
            new[] { "WaitLoginStateCanvas", "WaitLoginStateCanvasController", "loginCanvasController/WaitLoginStateLoginCanvasController", "loginCanvasController/WaitLoginStateCanvasView", "loginCanvasController/optionsMenuController/LoginOptionsMenuController", "loginCanvasController/personalOfficeController/ViewerPersonalOfficeController", "loginCanvasController/selfOfficeController/ViewerSelfOfficeController", "settingUIController/WaitLoginStateCanvasSettingsView", "languageSelectionStateCanvasController/LanguageSelectionStateCanvasController" },
            new[] { "MobileWaitLoginStateCanvas", "WaitLoginStateCanvasController", "loginCanvasController/WaitLoginStateLoginCanvasController", "loginCanvasController/WaitLoginStateCanvasView", "loginCanvasController/optionsMenuController/LoginOptionsMenuController", "loginCanvasController/personalOfficeController/ViewerPersonalOfficeController", "loginCanvasController/selfOfficeController/ViewerSelfOfficeController", "settingUIController/WaitLoginStateCanvasSettingsView", "languageSelectionStateCanvasController/LanguageSelectionStateCanvasController" },
            new[] { "IpadWaitLoginStateCanvas", "WaitLoginStateCanvasController", "loginCanvasController/WaitLoginStateLoginCanvasController", "loginCanvasController/WaitLoginStateCanvasView", "loginCanvasController/optionsMenuController/LoginOptionsMenuController", "loginCanvasController/personalOfficeController/ViewerPersonalOfficeController", "loginCanvasController/selfOfficeController/ViewerSelfOfficeController", "settingUIController/WaitLoginStateCanvasSettingsView", "languageSelectionStateCanvasController/LanguageSelectionStateCanvasController" },
            OnlineRoomCanvas("OnlineRoomStateCanvas"),
            OnlineRoomCanvas("MobileOnlineRoomStateCanvas"),
            new[] { "SelectAccountStateCanvas", "SelectAccountStateController" },
            new[] { "BootUpScreenStateCanvas", "BootUpScreenStateCanvasView" },
            new[] { "AvatarSelectionStateCanvas", "AvatarSelectionStateCanvasView" },
            new[] { "MobileAvatarSelectionStateCanvas", "AvatarSelectionStateCanvasView" },
            new[] { "IpadAvatarSelectionStateCanvas", "AvatarSelectionStateCanvasView" },
            new[] { "RTMPersonalOfficeStateCanvas", "RTMPersonalOfficeStateCanvasController" },
            new[] { "MobileRTMPersonalOfficeStateCanvas", "RTMPersonalOfficeStateCanvasController" },
            new[] { "IpadRTMPersonalOfficeStateCanvas", "RTMPersonalOfficeStateCanvasController" },
            new[] { "SettingStateCanvas", "SettingStateCanvasController" },
        };

        // The room canvas: its controller, the control bar's react panel with its emoji controller (which the react toggle shows and
        // hides), the settings panel's help and audio pages, and the viewer tutorial's service with its sections in the order they teach.
        private static string[] OnlineRoomCanvas(string name)
        {
            // The name must come first, because Register uses index 0 as the prefab name and
            // replaces it with the Canvas component.
            return new[] { name, "OnlineRoomStateCanvasController", "rawImage/DragableUGUI", "functionIconLayoutRoot/UnityEngine.UI.HorizontalLayoutGroup",
                "reactPanelObject/ViewerReactEmojiController", "settingsPanel/helpPage/ViewerSettingsHelpPageController",
                "settingsPanel/audioPage/ViewerSettingsAudioPageController",
                "vfbTutorialService/ViewerVfbTutorialService", "vfbTutorialService/ViewerVfbTutorialWelcomeSection", "vfbTutorialService/ViewerVfbTutorialMenuSection",
                "vfbTutorialService/ViewerVfbTutorialToolsSection", "vfbTutorialService/ViewerVfbTutorialMapSection",
                "vfbTutorialService/ViewerVfbTutorialCalendarSection", "vfbTutorialService/ViewerVfbTutorialCompleteSection" };
        }

        public static void Register()
        {
            foreach (string[] canvas in StateCanvases)
            {
                // Each entry holds the canvas name followed by its components. Index 0 becomes
                // UnityEngine.Canvas, so every state canvas template gets a Canvas. For example, {
                // "LogoStateCanvas", "LogoStateCanvasController" } is registered at
                // "UIPrefab/LogoStateCanvas" from the template key "UIPrefab.LogoStateCanvas" with
                // { "UnityEngine.Canvas", "LogoStateCanvasController" }.
                string[] components = new string[canvas.Length];
                components[0] = "UnityEngine.Canvas";
                System.Array.Copy(canvas, 1, components, 1, canvas.Length - 1);
                // The Resources path joins with "/" while the template key joins with "."; both
                // must keep the canvas name that LoadCanvasByStatus asks for.
                Resources.Register("UIPrefab/" + canvas[0], PrefabTemplates.Get("UIPrefab." + canvas[0], components));
            }
            // the laser pen's effects (a line, and particles on a child for its points) and one (blank) texture set per pen colour
            var laserPenVfx = ScriptableObject.CreateInstance<LaserPenVfxPrefabSettings>();
            laserPenVfx.LineVfxPrefab = Vfx("LaserPen.LineVfx", "UnityEngine.LineRenderer");
            // The part before the slash names a child, so the particle renderer sits on the child
            // "Particles" while the line renderer sits on the root.
            laserPenVfx.StartPointVfxPrefab = Vfx("LaserPen.StartPointVfx", "Particles/UnityEngine.ParticleSystemRenderer");
            laserPenVfx.AimPointVfxPrefab = Vfx("LaserPen.AimPointVfx", "Particles/UnityEngine.ParticleSystemRenderer");
            laserPenVfx.AimPointVfxForUiPrefab = Vfx("LaserPen.AimPointVfxForUi", "Particles/UnityEngine.ParticleSystemRenderer");
            // Every slot is filled, because the array's length comes from the settings object and
            // unfilled slots would stay null.
            for (int i = 0; i < laserPenVfx.ColorTextureSet.Length; i++) laserPenVfx.ColorTextureSet[i] = new LaserPenColorTextureSet();
            Resources.Register("LaserPen/LaserPenVfxPrefabSettings", laserPenVfx);
            // the 3D model gizmos' settings, as their asset's defaults
            Resources.Register("Settings/Gizmo3DParamsSettings", ScriptableObject.CreateInstance<Gizmo3D.Gizmo3DParamsSettings>());
            // Avatar prefabs are registered after the shared ones.
            AvatarResources.Register();
        }

        // An effect's template: its renderer with a blank material.
        private static GameObject Vfx(string name, string renderer)
        {
            GameObject template = PrefabTemplates.Get(name, renderer);
            // Passing true to GetComponentInChildren also searches inactive children, which finds
            // a renderer that sits on a child. Only the first renderer found gets the material.
            // Since it is set as sharedMaterial, every copy made from this template shares that
            // one material.
            template.GetComponentInChildren<Renderer>(true).sharedMaterial = new Material((Shader)null);
            return template;
        }
    }
}
