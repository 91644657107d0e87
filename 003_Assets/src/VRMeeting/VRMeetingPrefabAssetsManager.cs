using UnityEngine;

namespace VRMeeting
{
    // The prefabs of one loading set (init, common, lobby, in-meeting), by category.
    // There are no prefab assets here: each prefab is a plain template object built on first use,
    // carrying the components that the code gets from its instances (see PrefabTemplates).
    public class VRMeetingPrefabAssetsManager
    {
        /// <summary>
        /// Holds one class per category of the loading set. Every category derives from
        /// PrefabsBase, so each one names its templates after its own class.
        /// </summary>
        public static class PrefabsCategory
        {
            /// <summary>
            /// Base of every category. Its Get builds the template key from the category's class
            /// name, so two categories can share a property name and still get separate templates.
            /// </summary>
            public abstract class PrefabsBase
            {
                /// <summary>
                /// The key is the category's simple class name and the property name, for example
                /// "MenuPrefabs.loginMenuPrefab". MenuPrefabs.avatarMirrorPrefab (with a Camera)
                /// and TBDPrefabs.avatarMirrorPrefab (bare) are therefore two templates. The same
                /// holds for the two modelLoadingMenuPrefab properties. A type name after a path,
                /// such as "previewSlot/PDSPanelFileBrowserPreviewSlot", is the one that the code
                /// around it looks up on that child. No type names gives a bare object.
                /// </summary>
                protected GameObject Get(string prefabName, params string[] componentTypeNames)
                {
                    // The key does not include the category instance, so every instance of a
                    // category asks PrefabTemplates for the same names.
                    return PrefabTemplates.Get(GetType().Name + "." + prefabName, componentTypeNames);
                }

                // One unit of a list inside a prefab: a child of the parent with the component, its serialized values as given and
                // its references filled within it.
                protected static Component Unit(Transform parent, string name, System.Type type, bool active, params (string Field, object Value)[] values)
                {
                    // Builds one unit inside a template. The steps run in this order: parent,
                    // activity, component, values, then references.
                    var unit = new GameObject(name);
                    // worldPositionStays is false, so the new object keeps its default local pose
                    // under the parent instead of keeping its world pose.
                    unit.transform.SetParent(parent, false);
                    // Activity is set before AddComponent. When scripts run, an inactive unit's
                    // component is not awakened while it is built. An active unit's component
                    // wakes before the values below are set.
                    unit.SetActive(active);
                    Component component = unit.AddComponent(type);
                    // An empty list of values leaves every field at its default. Each pair goes
                    // through SetSerialized, so a misspelled field throws MissingFieldException
                    // here.
                    foreach (var value in values)
                    {
                        SetSerialized(component, value.Field, value.Value);
                    }
                    // This runs after the given values are set. It fills references only within
                    // the new unit, not in the rest of the template.
                    PrefabTemplates.FillSerializedReferences(unit);
                    // Callers cast the result to the concrete type, for example to build the typed
                    // arrays that SetSerialized assigns.
                    return component;
                }

                // A serialized value of a component, as the prefab asset holds it.
                protected static void SetSerialized(Component component, string field, object value)
                {
                    // Walks from the concrete type up through its base classes. This reaches
                    // private fields declared by a base class, which GetField on the derived type
                    // alone does not return.
                    for (System.Type type = component.GetType(); type != null; type = type.BaseType)
                    {
                        // DeclaredOnly limits each step to one class. The most derived declaration
                        // of the name wins, and a base field with the same name is never set.
                        var info = type.GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly);
                        if (info != null)
                        {
                            // The value must be assignable to the field's type or SetValue throws.
                            // This is why callers convert to typed arrays (for example
                            // AnnotationCanScaleTrigger[] rather than object[]). It is also why a
                            // List is passed for the emoji items.
                            info.SetValue(component, value);
                            return;
                        }
                    }
                    // Thrown with the concrete type's name once no class in the chain declares the
                    // field. A renamed field therefore fails while the template is built, not
                    // later when it is used.
                    throw new System.MissingFieldException(component.GetType().Name, field);
                }
            }

            /// <summary>
            /// Serializable, so its three prefab references are saved with whatever holds it. In
            /// this file only PropPrefabs holds it, as an empty array.
            /// </summary>
            [System.Serializable]
            public class ChairInRegionPrefabSetting
            {
                public GameObject chairPrefab;
                public GameObject chairAppearVFXPrefab;
                public GameObject chairDisappearVFXPrefab;
            }

            public class NewLobbyMenuPrefabs : PrefabsBase
            {
                // The landing menu: its menu buttons, room login, meeting list, calendar, office list and version info panels.
                public GameObject landingPrefab => Get(nameof(landingPrefab), "NewLobbyLandingController", "menuBtn/NewlobbyMenuBtnController",
                    "loginRoom/NewLobbyLoginRoomController", "meetingList/NewLobbyMeetingListController", "calendar/NewLobbyCalendarController",
                    "officeList/NewLobbyOfficeListController", "officeList/officeListRoot/UnityEngine.RectTransform",
                    "officeList/officeListRoot/UnityEngine.UI.VerticalLayoutGroup", "otherInfo/NewLobbyOtherInfoController");
                public GameObject avatarCreatorMenuPrefab => Get(nameof(avatarCreatorMenuPrefab), "NewLobbyAvatarCreatorMenuController");
                public GameObject meetingPrefab => Get(nameof(meetingPrefab), "MeetingsController");
                public GameObject officeItemPrefab => Get(nameof(officeItemPrefab), "OfficeItemController", "UnityEngine.UI.LayoutElement");
                public GameObject versionCheckBoard => Get(nameof(versionCheckBoard), "NewLobbyVersionCheckDialogController");
            }

            public class VFXPrefabs : PrefabsBase
            {
                /// <summary>
                /// No type names: a bare template object with nothing on it.
                /// </summary>
                public GameObject avatarAppearVFXPrefab => Get(nameof(avatarAppearVFXPrefab));
                public GameObject avatarShadowVFXPrefab => Get(nameof(avatarShadowVFXPrefab));
                public GameObject chairAppearVFXPrefab => Get(nameof(chairAppearVFXPrefab));
                public GameObject chairDisappearVFXPrefab => Get(nameof(chairDisappearVFXPrefab));
                public GameObject tableAppearVFXPrefab => Get(nameof(tableAppearVFXPrefab));
            }

            public class MenuPrefabs : PrefabsBase
            {
                public GameObject annotationUiPrefab
                {
                    get
                    {
                        // The note's scale triggers sit at its corners, inside the note's canvas and frame (each trigger takes
                        // the note four levels up).
                        PrefabTemplates.PrefabFields["AnnotationMenuController.scaleTriggers"] = null;
                        // The null entry for scaleTriggers is written before Get, because Get is
                        // where the template is first built. The field is filled by the block
                        // below instead.
                        GameObject template = Get(nameof(annotationUiPrefab), "AnnotationMenuController", "PDSNewAnnotationMenuController", "PDSNewAnnotationRecordingBehaviorHelper");
                        // The getter runs on every read. The "canvas" child is only ever added by
                        // this block, so the block runs once per template. Renaming that level
                        // also changes the guard.
                        if (template.transform.Find("canvas") == null)
                        {
                            Transform corners = template.transform;
                            // Builds the chain template/canvas/frame/corners one level at a time.
                            // After the loop, "corners" is the deepest child, which parents the
                            // triggers.
                            foreach (string level in new[] { "canvas", "frame", "corners" })
                            {
                                var child = new GameObject(level).transform;
                                child.SetParent(corners, false);
                                corners = child;
                            }
                            // Four corners, four triggers. Each is named after its corner, for
                            // example "UpperLeftScaleTrigger", and its "corner" field holds the
                            // same value.
                            var corner = new[] { Menu.Annotation.AnnotationCorner.UpperLeft, Menu.Annotation.AnnotationCorner.UpperRight,
                                Menu.Annotation.AnnotationCorner.BottomLeft, Menu.Annotation.AnnotationCorner.BottomRight };
                            // ConvertAll yields an AnnotationCanScaleTrigger[], the array type
                            // that SetSerialized needs for the field. The array order follows the
                            // corner list above.
                            SetSerialized(template.GetComponent<Menu.Annotation.AnnotationMenuController>(), "scaleTriggers", System.Array.ConvertAll(corner,
                                c => (Menu.Annotation.AnnotationCanScaleTrigger)Unit(corners, c + "ScaleTrigger", typeof(Menu.Annotation.AnnotationCanScaleTrigger), true, ("corner", c))));
                        }
                        return template;
                    }
                }
                public GameObject avatarConfirmMenuPrefab => Get(nameof(avatarConfirmMenuPrefab), "AvatarConfirmController");
                public GameObject avatarColorSelectionMenuPrefab => AvatarColorSelectionMenuTemplate.Fill(Get(nameof(avatarColorSelectionMenuPrefab), "AvatarColorSelectionMenuController"));
                public GameObject avatarHeadSelectionMenuPrefab
                {
                    get
                    {
                        // The "/8" suffix and the 8 passed to SelectedMarks below describe the
                        // same eight head buttons. Change both together.
                        GameObject template = MenuButtons.Wire(Get(nameof(avatarHeadSelectionMenuPrefab), "AvatarHeadSelectionMenuController"),
                            "OnAvatarHeadButtonClicked/8", "OnUseAppButtonClicked", "OnOutfitSelectionButtonClicked", "OnColorSelectionButtonClicked", "OnConfirmButtonClicked", "OnBackButtonClicked");
                        // each head's button holds its selected mark, hidden
                        SetSerialized(template.GetComponent<Menu.AvatarHeadSelectionMenuView>(), "headSelectedMarks", MenuButtons.SelectedMarks(template.transform, "OnAvatarHeadButtonClicked", 8));
                        return template;
                    }
                }
                public GameObject avatarOutfitSelectionMenuPrefab
                {
                    get
                    {
                        // This getter has no guard, so Wire and the mark assignment run again on
                        // each read.
                        GameObject template = MenuButtons.Wire(Get(nameof(avatarOutfitSelectionMenuPrefab), "AvatarOutfitSelectionMenuController"),
                            "OnColorSelectionButtonClicked", "OnHeadSelectionButtonClicked", "OnConfirmButtonClicked", "OnBackButtonClicked");
                        // each gender's outfit buttons sit inside its options root, which the view shows for the avatar's gender, each
                        // holding its selected mark, hidden
                        foreach (string gender in new[] { "male", "female" })
                        {
                            Transform options = template.transform.Find(gender + "OptionsRoot");
                            // Four outfit buttons per gender. Their count matches the 4 given to
                            // SelectedMarks on the next line.
                            MenuButtons.Wire(template, options, "OnOutfitTypeSelected/4");
                            SetSerialized(template.GetComponent<Menu.AvatarOutfitSelectionMenuView>(), gender + "OutfitSelectedMarks", MenuButtons.SelectedMarks(options, "OnOutfitTypeSelected", 4));
                        }
                        return template;
                    }
                }
                public GameObject avatarMirrorPrefab => Get(nameof(avatarMirrorPrefab), "Camera");
                public GameObject avatarSelectionMenuPrefab
                {
                    get
                    {
                        GameObject template = MenuButtons.Wire(Get(nameof(avatarSelectionMenuPrefab), "AvatarSelectionMenuController", "AvatarSelectionMenuView"),
                            "OnAvatarSelected/8", "OnGenderSelected", "OnConfirmButtonClicked", "OnRecalibrateButtonClicked");
                        // the palette's colour button, a prefab of its own cloned for each colour, with its image (which shows the colour) and its selected mark, hidden
                        GameObject colorButton = Get("colorButtonPrefab", "UnityEngine.UI.Button", "UnityEngine.UI.Image");
                        PrefabTemplates.Child(colorButton.transform, "Selected").SetActive(false);
                        // The field takes the Button component, not the GameObject.
                        SetSerialized(template.GetComponent<Menu.AvatarSelectionMenuView>(), "colorButtonPrefab", colorButton.GetComponent<UnityEngine.UI.Button>());
                        return template;
                    }
                }
                public GameObject bigScreenWebBrowserPrefab => Get(nameof(bigScreenWebBrowserPrefab), "BigScreenWebBrowserController");
                public GameObject brbMenuPrefab => Get(nameof(brbMenuPrefab), "BRBMenuController");
                public GameObject calibrationMenuPrefab => Get(nameof(calibrationMenuPrefab), "CalibrationMenuController");
                public GameObject confirmMessageMenuPrefab => Get(nameof(confirmMessageMenuPrefab), "CommonConfirmMessageMenuController", "CameraRigTracker");
                public GameObject confirmMessageMenuWithCheckBoxPrefab => Get(nameof(confirmMessageMenuWithCheckBoxPrefab), "CommonConfirmMessageMenuController", "CameraRigTracker");
                public GameObject confirmOrCancelMessageMenuPrefab => Get(nameof(confirmOrCancelMessageMenuPrefab), "CommonConfirmMessageMenuController", "CameraRigTracker");
                public GameObject confirmOrCancelMessageMenuWithCheckBoxPrefab => Get(nameof(confirmOrCancelMessageMenuWithCheckBoxPrefab), "CommonConfirmMessageMenuController", "CameraRigTracker");
                public GameObject confirmOrCancelWithCheckBoxViverseDialogPrefab => Get(nameof(confirmOrCancelWithCheckBoxViverseDialogPrefab), "ViverseHomeDialog");
                public GameObject confirmViverseDialogPrefab => Get(nameof(confirmViverseDialogPrefab), "ViverseHomeDialog");
                public GameObject confirmWithCheckBoxViverseDialogPrefab => Get(nameof(confirmWithCheckBoxViverseDialogPrefab), "ViverseHomeDialog");
                public GameObject debugMenuPrefab => Get(nameof(debugMenuPrefab), "DebugMenuController");
                // The viewer's window: its common canvases, among them the version check overlay.
                public GameObject desktopViewer2DMenu => Get(nameof(desktopViewer2DMenu), "DesktopViewer2DMenuController", "versionCheckCanvas/VersionCheckCavnasController");
                public GameObject docSelectMenu => Get(nameof(docSelectMenu), "DocSelectMenuController");
                public GameObject emojiOptionMenuPrefab => Get(nameof(emojiOptionMenuPrefab), "EmojiOptionMenuController");
                public GameObject extraScreenControlMenuPrefab => Get(nameof(extraScreenControlMenuPrefab), "ExtraScreenControlMenuController");
                public GameObject ftueMessageMenuPrefab => Get(nameof(ftueMessageMenuPrefab), "FtueMessageMenuController");
                public GameObject heightInformationMenuPrefab => Get(nameof(heightInformationMenuPrefab), "HeightInformationMenuController");
                public GameObject hotSpotMovieMenuPrefab => Get(nameof(hotSpotMovieMenuPrefab), "HotspotMovieMenuController", "MovieMenuView");
                public GameObject hotSpotPdfViewerPrefab => Get(nameof(hotSpotPdfViewerPrefab), "PdfMenuController", "PdfMenuView");
                public GameObject hotSpotPicMenuPrefab => Get(nameof(hotSpotPicMenuPrefab), "PicMenuController", "DisplayScreenMenuView");
                public GameObject hotSpotPptViewerPrefab => Get(nameof(hotSpotPptViewerPrefab), "PptMenuController", "MovieMenuView");
                public GameObject laserPenOptionMenuPrefab => Get(nameof(laserPenOptionMenuPrefab));
                public GameObject lobbySettingMenuPrefab => Get(nameof(lobbySettingMenuPrefab), "LobbySettingMenuController");
                public GameObject loginMenuPrefab => Get(nameof(loginMenuPrefab), "LoginMenuController");
                public GameObject modelLoadingMenuPrefab => Get(nameof(modelLoadingMenuPrefab), "ModelLoadingBoardMenuController");
                public GameObject nameCardPrefab => Get(nameof(nameCardPrefab), "NameCardController");
                public GameObject pdsAnnotationOptionMenuPrefab => Get(nameof(pdsAnnotationOptionMenuPrefab), "AnnotationPdsOptionMenuController");
                public GameObject pdsNewAnnotationEditorUiPrefab => Get(nameof(pdsNewAnnotationEditorUiPrefab), "PDSNewAnnotationEditorUiController");
                public GameObject portalMenuPrefab => Get(nameof(portalMenuPrefab));
                public GameObject poseSelectionMenuPrefab => Get(nameof(poseSelectionMenuPrefab), "PoseSelectionMenuController");
                public GameObject postureMenuPrefab => Get(nameof(postureMenuPrefab), "PostureMenuController");
                public GameObject request3DModelControlUiPrefab => Get(nameof(request3DModelControlUiPrefab), "Request3DModelControlUiController", "Request3DModelControlUiView");
                public GameObject requestWindowControlUiPrefab => Get(nameof(requestWindowControlUiPrefab), "PDSRequestWindowControlUiController", "PDSRequestWindowControlUiView");
                public GameObject screenControlMenuPrefab => Get(nameof(screenControlMenuPrefab), "ScreenControlMenuController");
                public GameObject sranipalConfirmMessageMenuPrefab => Get(nameof(sranipalConfirmMessageMenuPrefab), "SRanipalConfirmMessageMenuController");
                public GameObject sranipalConfirmOrCancelMessageMenuPrefab => Get(nameof(sranipalConfirmOrCancelMessageMenuPrefab), "SRanipalConfirmMessageMenuController");
                public GameObject teleportHubPrefab => Get(nameof(teleportHubPrefab));
                // the web view's actions object draws the page on a mesh of its own
                public GameObject tellemexLoginMenuPrefab => Get(nameof(tellemexLoginMenuPrefab), "TellemexUserLoginWebViewMenuController", "TellemexUserLoginMenuController", "TellemexUserLoginMenuView", "actionsController/MeshFilter");
                public GameObject thirdPartyLegalConfirmMenuPrefab => Get(nameof(thirdPartyLegalConfirmMenuPrefab), "ThirdPartyLegalConfirmMenuController");
                public GameObject thirdPartyLegalInfoMenuPrefab => Get(nameof(thirdPartyLegalInfoMenuPrefab), "ThirdPartyLegalInfoMenuController");
                public GameObject uploadLogMenuPrefab => Get(nameof(uploadLogMenuPrefab), "UploadLogMenuController");
                public GameObject waitForEneterAvatarCodePrefab => Get(nameof(waitForEneterAvatarCodePrefab), "WaitForEnterAvatarCodeMenuController");
                public GameObject waitingRequest3DModelControlUiPrefab => Get(nameof(waitingRequest3DModelControlUiPrefab), "WaitingRequest3DModelControlUiController");
                public GameObject waitingRequestWindowControlUiPrefab => Get(nameof(waitingRequestWindowControlUiPrefab), "PDSWaitingRequestWindowControlUiController");
                public GameObject webpageLegalInfoMenuPrefab => Get(nameof(webpageLegalInfoMenuPrefab), "WebpageLegalInfoMenuController");
            }

            public class ToolPrefabs : PrefabsBase
            {
                public GameObject curvedScreenInteractionPrefabs => Get(nameof(curvedScreenInteractionPrefabs), "ScreenContentInteractable");
                public GameObject curvedScreenLaserPenInteractionPrefab => Get(nameof(curvedScreenLaserPenInteractionPrefab));
                public GameObject emojiSpawnerPrefab
                {
                    get
                    {
                        // The spawner's emoji, one a type: a blank emoji tool (the art is missing).
                        GameObject template = Get(nameof(emojiSpawnerPrefab), "EmojiSpawner");
                        // One item per EmojiType value except None, in the order Enum.GetValues
                        // returns, which is by underlying value.
                        var emojis = new System.Collections.Generic.List<Emoji.EmojiSpawner.EmojiPrefabItem>();
                        foreach (Emoji.EmojiType type in System.Enum.GetValues(typeof(Emoji.EmojiType)))
                        {
                            if (type != Emoji.EmojiType.None)
                            {
                                // Each emoji is its own template keyed by its type, for example
                                // "ToolPrefabs.emojiClap".
                                emojis.Add(new Emoji.EmojiSpawner.EmojiPrefabItem { emojiType = type, prefab = Get("emoji" + type, "EmojiTool") });
                            }
                        }
                        // The value is a List, so the field must be a List of EmojiPrefabItem. No
                        // guard: the list is rebuilt on every read.
                        SetSerialized(template.GetComponent<Emoji.EmojiSpawner>(), "emojiPrefabs", emojis);
                        return template;
                    }
                }
                public GameObject screenCaptureNameTagPrefab => Get(nameof(screenCaptureNameTagPrefab), "ScreenCaptureNameTagController");
                public GameObject screenCaptureNetworkPrefab => Get(nameof(screenCaptureNetworkPrefab), "ScreenCaptureNetworkViewController");
                public GameObject screenCapturerPrefab => Get(nameof(screenCapturerPrefab), "ScreenCaptureController", "setResolutionFHDBtn/UnityEngine.UI.Toggle", "setResolution2KBtn/UnityEngine.UI.Toggle", "setResolution4KBtn/UnityEngine.UI.Toggle", "fovSlider/ScreenCaptureFovVerticalScrollBarHelper", "fovSlider/HoverInteractable");
            }

            public class PropPrefabs : PrefabsBase
            {
                // no region has its own chair here
                public ChairInRegionPrefabSetting[] chairInRegionPrefabSettings = new ChairInRegionPrefabSetting[0];
                public GameObject chairPrefab => Get(nameof(chairPrefab));
            }

            public class AltatrorelatedPrefabs : PrefabsBase
            {
                public GameObject altatroBulletinAgendaTemplate => Get(nameof(altatroBulletinAgendaTemplate), "AltatroBulletinAgendaController");
                public GameObject altatroSuperAppPortalTemplate => Get(nameof(altatroSuperAppPortalTemplate), "AltatroSuperAppPortalController");
                public GameObject altatroVfbContainerEntryBtnDoorTemplate => Get(nameof(altatroVfbContainerEntryBtnDoorTemplate), "VfbContainerDoorEntryBtnController");
            }

            public class PDSStackUiPrefabs : PrefabsBase
            {
                public GameObject gizmoForNonVrWindow => Get(nameof(gizmoForNonVrWindow), "GizmoManager", "GizmoManagerForNonVrWindow");
                public GameObject pdsAddressBook => Get(nameof(pdsAddressBook), "PDSPanelAddressBookController", "peopleAroundYouListRoot/GridLayoutGroup", "searchUsersListRoot/GridLayoutGroup");
                public GameObject pdsFlatPicUiTemplate => Get(nameof(pdsFlatPicUiTemplate), "PdsFlatUiContentWindowPicController", "PdsFlatUiContentWindowPicView");
                public GameObject pdsGenericOperationTutorialCard => Get(nameof(pdsGenericOperationTutorialCard));
                public GameObject pdsInnerContentTutorialCard => Get(nameof(pdsInnerContentTutorialCard));
                public GameObject pdsStackUiCntWinModelTemplate => Get(nameof(pdsStackUiCntWinModelTemplate), "PDSContentWindowModelMenuController", "PDSStatusBarBaseController", "PDSStatusBarForTransformWindowView");
                public GameObject pdsStackUiCntWinMovTemplate => Get(nameof(pdsStackUiCntWinMovTemplate), "PDSContentWindowMovMenuController", "PDSStatusBarForMovWindowController", "PDSStatusBarForMovWindowView", "moviePlane/MeshRenderer");
                public GameObject pdsStackUiCntWinPdfTemplate => Get(nameof(pdsStackUiCntWinPdfTemplate), "PDSContentWindowPdfMenuController", "PDSStatusBarForPdfWindowController", "PDSStatusBarForPdfWindowView");
                public GameObject pdsStackUiCntWinPicTemplate => Get(nameof(pdsStackUiCntWinPicTemplate), "PDSContentWindowPicMenuController", "PDSStatusBarForPicWindowController", "PDSStatusBarForPicWindowView", "PDSContentWindowThumbnailCaptureHelper");
                public GameObject pdsStackUiCntWinPptTemplate => Get(nameof(pdsStackUiCntWinPptTemplate), "PDSContentWindowPptMenuController", "PDSStatusBarForPptWindowController", "PDSStatusBarForPptWindowView");
                public GameObject pdsStackUiCntWinVirtualDesktopTemplate => Get(nameof(pdsStackUiCntWinVirtualDesktopTemplate), "PDSContentWindowVirtualDesktopMenuController", "PDSStatusBarForVirtualDesktopController", "PDSStatusBarForVirtualDesktopView", "imageRenderer/MeshRenderer", "imageRenderer/AgoraDecodeReceiver");
                public GameObject pdsStackUiCntWinWebPageTemplate => Get(nameof(pdsStackUiCntWinWebPageTemplate), "PDSContentWindowWebPageMenuController", "PDSStatusBarForWebPageController", "PDSStatusBarForWebPageWindowView", "remindIconTextObj/Animator");
                public GameObject pdsStackUiCntWinWhiteboardTemplate => Get(nameof(pdsStackUiCntWinWhiteboardTemplate), "PDSContentWindowWhiteboardController", "PDSContentWindowWhiteboardView", "PDSStatusBarBaseController", "PDSStatusBarForTransformWindowView");
                public GameObject pdsStackUiPanelFileBrowserTemplate
                {
                    get
                    {
                        // The lists inside the panel are its own units, made below.
                        foreach (string field in new[] { "PDSPanelFileBrowserController.filelistSlots", "PDSPanelFileBrowserCategorySlot.filelistSlots",
                            "PDSPanelFileBrowserCategorySlot.tabBtns", "PDSPanelFileBrowserCategorySlot.activatedTabBtns", "PDSPanelFileBrowserPreviewSlot.fileDisplayers",
                            "PDSPanelFileBrowserSingleFileGoPoolController.singleFileTemplate" })
                        {
                            // The null entries are written before Get builds the template. These
                            // six fields are then left for the block below.
                            PrefabTemplates.PrefabFields[field] = null;
                        }
                        GameObject template = Get(nameof(pdsStackUiPanelFileBrowserTemplate), "PDSPanelFileBrowserController", "PDSStatusBarForFileBrowserController", "PDSStatusBarForFileBrowserView", "previewSlot/PDSPanelFileBrowserPreviewSlot");
                        var browser = template.GetComponent<PDS.UI.Panel.PDSPanelFileBrowserController>();
                        // "documentFileList" is the name the loop below gives to categories[0]'s
                        // list. The guard depends on "document" staying first. If that entry is
                        // renamed, the block runs again on every read.
                        if (template.transform.Find("documentFileList") == null)
                        {
                            // The preview slot shows a picked file in the displayer of its kind, each one hidden until it shows a file.
                            var preview = template.GetComponentInChildren<PDS.UI.Panel.PDSPanelFileBrowserPreviewSlot>(true);
                            // One displayer per file kind, each an inactive unit named after its
                            // type, for example "PDSFileDisplayerForPdf". The result is a
                            // PDSFileDisplayerBase[] for the field.
                            var displayers = System.Array.ConvertAll(new[] { typeof(PDS.UI.Panel.PDSFileDisplayerForPdf), typeof(PDS.UI.Panel.PDSFileDisplayerForPpt),
                                typeof(PDS.UI.Panel.PDSFileDisplayerForPic), typeof(PDS.UI.Panel.PDSFileDisplayerForMov), typeof(PDS.UI.Panel.PDSFileDisplayerForModel),
                                typeof(PDS.UI.Panel.PDSFileDisplayerForAnnotation) }, type => (PDS.UI.Panel.PDSFileDisplayerBase)Unit(preview.transform, type.Name, type, false));
                            SetSerialized(preview, "fileDisplayers", displayers);
                            // A file list and its tab for each category of the files the file service lists, the documents' list shown
                            // first; the sketchfab list opens the Sketchfab panel.
                            var categorySlot = template.GetComponentInChildren<PDS.UI.Panel.PDSPanelFileBrowserCategorySlot>(true);
                            // The order matters: index 0 is the list shown at start and the
                            // default category. The tab and the list at the same index belong to
                            // the same category.
                            string[] categories = { "document", "video", "model", "image", "snapshot", "annotation", "sketchfab" };
                            var lists = new PDS.UI.Panel.PDSPanelFileBrowserFileListSlot[categories.Length];
                            var tabs = new PDS.UI.PDSFileCategoryTabBtn[categories.Length];
                            // Lists and tabs are children of the template root, named for example
                            // "videoFileList" and "videoTab".
                            for (int i = 0; i < categories.Length; i++)
                            {
                                // Only i == 0 starts active, so the document list alone shows at
                                // first.
                                lists[i] = (PDS.UI.Panel.PDSPanelFileBrowserFileListSlot)Unit(template.transform, categories[i] + "FileList",
                                    typeof(PDS.UI.Panel.PDSPanelFileBrowserFileListSlot), i == 0, ("category", categories[i]));
                                tabs[i] = (PDS.UI.PDSFileCategoryTabBtn)Unit(template.transform, categories[i] + "Tab", typeof(PDS.UI.PDSFileCategoryTabBtn), true,
                                    ("category", categories[i]), ("categorySlot", categorySlot));
                                // a tab is its own button: its press shows its category
                                UnityEditor.Events.UnityEventTools.AddPersistentListener(tabs[i].pressedEvent, tabs[i].OnBtnClick);
                            }
                            // The browser and the category slot get the same array instance, so
                            // both see the same lists by index.
                            SetSerialized(browser, "filelistSlots", lists);
                            SetSerialized(categorySlot, "filelistSlots", lists);
                            SetSerialized(categorySlot, "tabBtns", tabs);
                            // No tab starts activated. The field is an empty array rather than
                            // null.
                            SetSerialized(categorySlot, "activatedTabBtns", new PDS.UI.PDSFileCategoryTabBtn[0]);
                            SetSerialized(categorySlot, "defaultCategory", categories[0]);
                            // The list's file entry that the pool clones for each file.
                            var pool = template.GetComponentInChildren<PDS.UI.Panel.PDSPanelFileBrowserSingleFileGoPoolController>(true);
                            // The pool's template is an inactive child of the pool, so the
                            // template itself never shows. Only its clones do.
                            SetSerialized(pool, "singleFileTemplate", Unit(pool.transform, "singleFileTemplate", typeof(PDS.UI.Panel.PDSPanelFileBrowserSingleFileController), false));
                        }
                        return template;
                    }
                }
                public GameObject pdsStackUiPanelHostControlTemplate => Get(nameof(pdsStackUiPanelHostControlTemplate), "PDSPanelHostControlController");
                public GameObject pdsStackUiPanelSettingsTemplate
                {
                    get
                    {
                        // The settings menu and its pages, each page a child with its controller and view.
                        GameObject template = Get(nameof(pdsStackUiPanelSettingsTemplate), "PDSGlobalSettingsMenuController", "PDSGlobalSettingsMenuView",
                            "privacySettingsMenuController/PDSPrivacySettingsMenuController", "privacySettingsMenuController/PDSPrivacySettingsMenuView",
                            "generalSettingsMenuController/PDSGeneralSettingsMenuController", "generalSettingsMenuController/PDSGeneralSettingsMenuView",
                            "inputSettingsMenuController/PDSInputSettingsMenuController", "inputSettingsMenuController/PDSInputSettingsMenuView",
                            "languageSettingsMenuController/PDSLanguageSettingsMenuController", "languageSettingsMenuController/PDSLanguageSettingsMenuView",
                            "audioSettingsMenuController/PDSAudioSettingsMenuController", "audioSettingsMenuController/PDSAudioSettingsMenuView",
                            "helpSettingsMenuController/PDSHelpSettingsMenuController", "helpSettingsMenuController/PDSHelpSettingsMenuView",
                            "aboutSettingsMenuController/PDSAboutSettingsMenuController", "aboutSettingsMenuController/PDSAboutSettingsMenuView",
                            "updateVersionButton/InteractButton",
                            // the audio page's voice test animations
                            "audioSettingsMenuController/animationStartObj/UnityEngine.Animator", "audioSettingsMenuController/animationStopObj/UnityEngine.Animator");
                        // The general page's dropdown holds its four power-save choices (three times and "never") and its
                        // caption text; the audio page's environment sound slider goes from 0 to 100 (%) and its microphone drop-down picks the
                        // microphone; the language page's drop-down picks the app's language.
                        var powerSave = template.transform.Find("generalSettingsMenuController/powerSaveDropDown").GetComponent<TMPro.TMP_Dropdown>();
                        // The four options added near the end of this block make Count 4. They
                        // mark the block as done, so it runs once per template.
                        if (powerSave.options.Count == 0)
                        {
                            var volume = template.transform.Find("audioSettingsMenuController/environmentSoundVolumeSlider").GetComponent<UnityEngine.UI.Slider>();
                            // A Slider's minValue defaults to 0, so with maxValue at 100 the range
                            // becomes 0 to 100.
                            volume.maxValue = 100;
                            var audio = template.GetComponentInChildren<Menu.PDSAudioSettingsMenuController>(true);
                            // All listeners in this block are persistent so that clones of the
                            // template keep them. A second run of the block would add each one
                            // again, which the guard above prevents.
                            UnityEditor.Events.UnityEventTools.AddPersistentListener(volume.onValueChanged, audio.OnSliderValueChanged);
                            UnityEditor.Events.UnityEventTools.AddPersistentListener(audio.microphoneListDropDown.dropDown.onValueChanged, audio.OnMicrophoneDropDownValueChanged);
                            var language = template.GetComponentInChildren<Menu.PDSLanguageSettingsMenuController>(true);
                            UnityEditor.Events.UnityEventTools.AddPersistentListener(language.languageDropDown.dropDown.onValueChanged,
                                language.OnLanguageDropDownValueChanged);
                            // its other drop-downs, each calling its handler; the caption ones sit under the live captions' root, which the page hides without captions
                            UnityEditor.Events.UnityEventTools.AddPersistentListener(language.speakingLanguageDropDown.dropDown.onValueChanged, language.OnSpeakingLanguageDropDownValueChanged);
                            UnityEditor.Events.UnityEventTools.AddPersistentListener(language.stickyNoteLanguageDropDown.dropDown.onValueChanged, language.OnStickyNoteLanguageDropDownValueChanged);
                            UnityEditor.Events.UnityEventTools.AddPersistentListener(language.captionLanguageDropDown.dropDown.onValueChanged, language.OnCaptionLanguageDropDownValueChanged);
                            UnityEditor.Events.UnityEventTools.AddPersistentListener(language.captionModeDropDown.dropDown.onValueChanged, language.OnCaptionModeDropDownValueChanged);
                            UnityEditor.Events.UnityEventTools.AddPersistentListener(language.captionFontSizeDropDown.dropDown.onValueChanged, language.OnCaptionFontSizeDropDownValueChanged);
                            // worldPositionStays is false, so the three caption drop-downs keep
                            // their local layout under liveCaptionsRoot.
                            foreach (var captionDropDown in new[] { language.captionLanguageDropDown, language.captionModeDropDown, language.captionFontSizeDropDown })
                                captionDropDown.transform.SetParent(language.transform.Find("liveCaptionsRoot"), false);
                            // the general page's drop-downs, each calling its handler (the visual quality's sets the quality)
                            var general = template.GetComponentInChildren<Menu.PDSGeneralSettingsMenuController>(true);
                            UnityEditor.Events.UnityEventTools.AddPersistentListener(general.visualQualityDropDown.dropDown.onValueChanged, general.OnVisualQualityChanged);
                            UnityEditor.Events.UnityEventTools.AddPersistentListener(general.nameCardDropDown.dropDown.onValueChanged, general.OnNameplateCardSettingChanged);
                            UnityEditor.Events.UnityEventTools.AddPersistentListener(general.whiteboardSensitivityDropDown.dropDown.onValueChanged, general.OnWhiteboardSensitivityChanged);
                            UnityEditor.Events.UnityEventTools.AddPersistentListener(general.screenshotResolutionDropDown.dropDown.onValueChanged, general.OnScreenshotResolutionChanged);
                            // each drop-down's pick lets its button go
                            foreach (var helper in template.GetComponentsInChildren<SyncUiObj.PDSUGUIDropDownHelper>(true))
                                UnityEditor.Events.UnityEventTools.AddPersistentListener(helper.dropDown.onValueChanged, helper.OnDropDownValueChanged);
                            // Four blank texts. Adding them also closes the guard: options.Count
                            // is 4 from here on.
                            powerSave.AddOptions(new System.Collections.Generic.List<string> { "", "", "", "" });
                            var caption = new GameObject("Label");
                            caption.transform.SetParent(powerSave.transform, false);
                            // TMP_Dropdown writes the chosen option's text into captionText. The
                            // label is a child of the drop-down, created here.
                            powerSave.captionText = caption.AddComponent<TMPro.TextMeshProUGUI>();
                            // the help page's guided tutorial button, which the page turns on and off, is its wired button's own
                            var help = template.GetComponentInChildren<Menu.PDSHelpSettingsMenuView>(true);
                            // The button is looked up on the child "guidedTutorialButton" of the
                            // help page. If that child is missing, Find returns null and
                            // GetComponent throws.
                            SetSerialized(help, "guidedTutorialInteractButton", help.transform.Find("guidedTutorialButton").GetComponent<Menu.InteractionMenu.InteractButton>());
                        }
                        return template;
                    }
                }
                public GameObject pdsStackUiPanelTeamsTemplate => Get(nameof(pdsStackUiPanelTeamsTemplate));
                public GameObject pdsStackUiPanelVirtualDesktopTemplate => Get(nameof(pdsStackUiPanelVirtualDesktopTemplate), "PDSPanelVirtualDesktopController", "PDSPanelStatusBarForVirtualDesktopController", "PDSStatusBarForVirtualDesktopView", "PDSDesktopViewerMultiDevicesController", "remoteDesktopScreensPanel/PDSDesktopViewerMultiRDScreensController", "pinCodeDlgObj/PDSDesktopViewerPinCodeDlgController");
                public GameObject pdsStackUiPanelWebBrowserTemplate => Get(nameof(pdsStackUiPanelWebBrowserTemplate), "RectTransform", "PDSPanelWebBrowserController", "PDSStatusBarBaseController", "PDSStatusBarBaseView");
                public GameObject pdsStackUiPanelWhiteboardTemplate
                {
                    get
                    {
                        // an open button for each of the user's boards, by its index (Whiteboard 01 is 1)
                        GameObject template = Get(nameof(pdsStackUiPanelWhiteboardTemplate), "PDSPanelWhiteboardController", "PDSStatusBarBaseController", "PDSStatusBarBaseView");
                        // The bounds are inclusive, 1 to MaxWhiteboardNumber. The number in each
                        // button's name is also the value passed to the handler: with a maximum of
                        // 4, OpenBoardBtn1 through OpenBoardBtn4 pass 1 through 4. This getter has
                        // no guard.
                        for (int i = 1; i <= Whiteboard.WhiteboardDevice.MaxWhiteboardNumber; i++)
                        {
                            MenuButtons.Press(PrefabTemplates.Child(template.transform, "OpenBoardBtn" + i), template.GetComponent<PDS.UI.Panel.PDSPanelWhiteboardController>(), "OnOpenBoardBtnClick", i);
                        }
                        return template;
                    }
                }
                public GameObject pdsStackUiRotateBarTemplate => Get(nameof(pdsStackUiRotateBarTemplate), "PDSStackUiHandTrackingController");
                public GameObject pdsTransformManipulater => Get(nameof(pdsTransformManipulater), "PDSTransformManipulater");
                public GameObject pdsWebBrowserPanelTutorialCard => Get(nameof(pdsWebBrowserPanelTutorialCard));
                public GameObject pdsWhiteboardWindowTutorialCard => Get(nameof(pdsWhiteboardWindowTutorialCard));
            }

            public class ViverserelatedPrefabs : PrefabsBase
            {
                public GameObject vfbDashboardTemplate => Get(nameof(vfbDashboardTemplate), "AltatroDashboardController");
                public GameObject vfbPublicSpaceBulletinTemplate => Get(nameof(vfbPublicSpaceBulletinTemplate), "ViversePublicSpaceBulletinController");
                public GameObject vfbPublicSpaceDetailInfoUiTemplate => Get(nameof(vfbPublicSpaceDetailInfoUiTemplate), "SinglePublicSpaceDetailInfoController");
                public GameObject vfbPublicSpaceListUiTemplate => Get(nameof(vfbPublicSpaceListUiTemplate), "PublicSpaceUiController");
                public GameObject vfbSharePublicSpaceUiTemplate => Get(nameof(vfbSharePublicSpaceUiTemplate), "VfbPublicSpaceSharePanelController");
                public GameObject viverseBulletinAgendaTemplate => Get(nameof(viverseBulletinAgendaTemplate), "AltatroBulletinAgendaController");
                public GameObject viverseBulletinTemplate => Get(nameof(viverseBulletinTemplate), "ViverseBulletinUIHelper");
                public GameObject viverseDecoWallTemplate => Get(nameof(viverseDecoWallTemplate));
                public GameObject viversePodTemplate => Get(nameof(viversePodTemplate), "ViversePodController");
                public GameObject viverseVfbContainerEntryBtnDoorTemplate => Get(nameof(viverseVfbContainerEntryBtnDoorTemplate), "VfbContainerDoorEntryBtnController");
            }

            public class DevicePrefabs : PrefabsBase
            {
                public GameObject annotationDevicePrefab => Get(nameof(annotationDevicePrefab), "AnnotationDevice");
                public GameObject controllerStatusPrefab => Get(nameof(controllerStatusPrefab), "ControllerStatusDevice");
                public GameObject determineOnlineStatusDevicePrefab => Get(nameof(determineOnlineStatusDevicePrefab), "AltatroDetermineOnlineStatusDevice");
                public GameObject displayGroupDevicePrefab => Get(nameof(displayGroupDevicePrefab), "SharedItemDisplayGroupDevice");
                public GameObject draw3DDevicePrefab => Get(nameof(draw3DDevicePrefab), "PDSDraw3DDevice");
                public GameObject dynamicSessionReminderDevicePrefab => Get(nameof(dynamicSessionReminderDevicePrefab), "DynamicSessionReminderDevice");
                public GameObject emojiDevicePrefab
                {
                    get
                    {
                        // The device's helper makes each hand's emoji tool from its prefab: a controller model showing the emoji.
                        PrefabTemplates.PrefabFields["EmojiDeviceHelperVRMeetingControllerModel.emojiToolPrefab"] = new[] { "ControllerModel", "EmojiToolVRMeetingControllerModel" };
                        GameObject template = Get(nameof(emojiDevicePrefab), "EmojiDevice", "EmojiDeviceHelperVRMeetingControllerModel");
                        // A slot for each emoji type's sprite (the art is missing: blank).
                        typeof(Emoji.EmojiDevice).GetField("emojiSprites", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
                            .SetValue(template.GetComponent<Emoji.EmojiDevice>(), new Sprite[(int)Emoji.EmojiType.Clap + 1]);
                        return template;
                    }
                }
                public GameObject freeUserUsageDevicePrefab => Get(nameof(freeUserUsageDevicePrefab), "FreeUserUsageDevice");
                public GameObject gameObjectCreateTimeRecordDevicePrefab => Get(nameof(gameObjectCreateTimeRecordDevicePrefab), "GameObjectCreateTimeRecordDevice");
                public GameObject hostControlDevicePrefab => Get(nameof(hostControlDevicePrefab), "HostControlDevice");
                public GameObject laserPenPrefab => Get(nameof(laserPenPrefab), "LaserPenDevice");
                public GameObject localMicDevicePrefab => Get(nameof(localMicDevicePrefab), "LocalMicDevice");
                public GameObject localSpeechToTextDevicePrefab => Get(nameof(localSpeechToTextDevicePrefab), "LocalSpeechToTextDevice");
                public GameObject mainMenuDevicePrefab => Get(nameof(mainMenuDevicePrefab), "MainMenuDevice");
                public GameObject meetingMinutesDevicePrefab => Get(nameof(meetingMinutesDevicePrefab), "MeetingMinutesDevice");
                public GameObject minimapDevicePrefab => Get(nameof(minimapDevicePrefab), "MinimapDevice");
                public GameObject modelViewingDevicePrefab => Get(nameof(modelViewingDevicePrefab), "ModelViewingDevice", "ModelControlHelper");
                public GameObject networkMonitorDevice => Get(nameof(networkMonitorDevice), "NetworkMonitorDevice");
                public GameObject noteDevicePrefab => Get(nameof(noteDevicePrefab), "NoteUploadHelper", "NoteDeviceControllerModelHelper");
                public GameObject participantInfoDevicePrefab => Get(nameof(participantInfoDevicePrefab), "ParticipantInfoDevice");
                public GameObject pdsStackUiDevicePrefab => Get(nameof(pdsStackUiDevicePrefab), "PDSStackUiDevice");
                public GameObject placedObjectsPanelDevicePrefab => Get(nameof(placedObjectsPanelDevicePrefab), "PlacedObjectsPanelDevice");
                public GameObject resourceCapacityDevicePrefab => Get(nameof(resourceCapacityDevicePrefab), "ResourceCapacityDevice");
                public GameObject safeZoneDevicePrefab => Get(nameof(safeZoneDevicePrefab), "SafeZoneDevice");
                public GameObject screenCaptureNetworkDevice => Get(nameof(screenCaptureNetworkDevice), "ScreenCaptureNetworkViewingDevice");
                public GameObject spaceSignageDevice => Get(nameof(spaceSignageDevice), "SpaceSignageDevice", "SpaceSignageController", "preViewImageObj/UnityEngine.UI.Image");
                public GameObject speakerCamDevicePrefab => Get(nameof(speakerCamDevicePrefab), "SpeakerCamDevice");
                public GameObject syncMenuDevicePrefab => Get(nameof(syncMenuDevicePrefab), "PDSSyncMenuPocDevice");
                public GameObject tableDevice => Get(nameof(tableDevice), "TableDevice");
                public GameObject trackerObjectDevicePrefab => Get(nameof(trackerObjectDevicePrefab), "TrackerObjectDevice");
                // The MR room's guide: exploring the room from the start, the samples attached to its wall and desk, then
                // exploring after that setup.
                public GameObject tutorialDeviceSurvivalGuideForMRPrefab => Chained(Get(nameof(tutorialDeviceSurvivalGuideForMRPrefab), "TutorialDevice",
                    "exploreFromStart/MixedRealityExploreFromStartTutorial", "attachObject/MixedRealityAttachObjectTutorial", "exploreAfterSetup/MixedRealityExploreAfterSetupTutorial"));
                public GameObject tutorialDeviceSurvivalGuideVFBPrefab
                {
                    get
                    {
                        // The survival guide's steps: the start dialog, the sync menu button, the sync menu; their menus,
                        // highlight and effects are plain objects.
                        foreach (string field in new[] { "SyncMenuButtonTutorial.tutorialMenuPrefab", "SyncMenuButtonTutorial.celebrateVfxPrefab",
                            "SyncMenuTutorial.centerTutorialMenuPrefab", "SyncMenuTutorial.leftTutorialMenuPrefab",
                            "SyncMenuTutorial.rightTutorialMenuPrefab", "SyncMenuTutorial.closeSyncMenuBoardPrefab", "SyncMenuTutorial.celebrateVfxPrefab" })
                        {
                            // Written before Get, which builds the template. Every one of these
                            // fields gets an empty list of type names.
                            PrefabTemplates.PrefabFields[field] = new string[0];
                        }
                        // The sync menu's highlight holds the right and the left wedge's highlight (its first and second child).
                        PrefabTemplates.PrefabFields["SyncMenuTutorial.syncMenuHighlightPrefab"] = new[] { "rightWedgeHighlight/UnityEngine.Transform",
                            "leftWedgeHighlight/UnityEngine.Transform" };
                        // The step types sit on the children start, syncMenuButton and syncMenu.
                        // Chained links them in the order in which it finds them.
                        return Chained(Get(nameof(tutorialDeviceSurvivalGuideVFBPrefab), "TutorialDevice", "start/SurvivalGuideStartTutorial",
                            "syncMenuButton/SyncMenuButtonTutorial", "syncMenu/SyncMenuTutorial"));
                    }
                }

                // A tutorial device's steps (the template's children) run one after the other, in viewer and VR mode alike.
                private static GameObject Chained(GameObject template)
                {
                    // true includes inactive steps. The order is the hierarchy order
                    // GetComponentsInChildren returns, so a step's place among the template's
                    // children decides when it runs. A step on the template itself would come
                    // first.
                    Tutorial.ITutorial[] steps = template.GetComponentsInChildren<Tutorial.ITutorial>(true);
                    for (int i = 0; i < steps.Length; i++)
                    {
                        // The last step gets null, which ends the chain. With no steps the loop
                        // does nothing. Running this again on later reads sets the same links.
                        steps[i].NextTutorial = i + 1 < steps.Length ? steps[i + 1] : null;
                    }
                    // Only a private field declared on TutorialDevice itself is found. If the
                    // field is renamed, GetField returns null and the SetValue call throws
                    // NullReferenceException.
                    typeof(Tutorial.TutorialDevice).GetField("vrOnlyTutorial", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
                        .SetValue(template.GetComponent<Tutorial.TutorialDevice>(), false);
                    return template;
                }
                public GameObject userInVideo360ModeDevicePrefab => Get(nameof(userInVideo360ModeDevicePrefab), "UserInVideo360ModeDevice");
                public GameObject userProfileDevicePrefab => Get(nameof(userProfileDevicePrefab), "UserProfileDevice");
                public GameObject userRoleDevicePrefab => Get(nameof(userRoleDevicePrefab), "UserRoleDevice");
                /// <summary>
                /// The day lines run lineDay1 through lineDay5, each with its own child "Line". The
                /// monthly item holds three meeting marks.
                /// </summary>
                public GameObject viverseCalendarDevicePrefab => Get(nameof(viverseCalendarDevicePrefab), "CalendarDevice", "AltatroCalendarController", "scrollContent/UnityEngine.RectTransform", "closeBtnVR/InteractButton",
                    "lineRoot/UnityEngine.RectTransform", "lineDay1/UnityEngine.RectTransform", "lineDay1/Line/UnityEngine.RectTransform",
                    "lineDay2/UnityEngine.RectTransform", "lineDay2/Line/UnityEngine.RectTransform", "lineDay3/UnityEngine.RectTransform",
                    "lineDay3/Line/UnityEngine.RectTransform", "lineDay4/UnityEngine.RectTransform", "lineDay4/Line/UnityEngine.RectTransform",
                    "lineDay5/UnityEngine.RectTransform", "lineDay5/Line/UnityEngine.RectTransform",
                    "sessionItem/UnityEngine.RectTransform", "sessionItem/BoxCollider", "sessionItem/Title/TMPro.TextMeshProUGUI",
                    "sessionItem/HoverInteractable", "sessionItem/FakeHover/UnityEngine.RectTransform", "smallAgendaController/scrollContent/UnityEngine.RectTransform",
                    "smallAgendaController/itemTemplate/Title/TMPro.TextMeshProUGUI", "smallAgendaController/itemTemplate/Time/TMPro.TextMeshProUGUI",
                    "listMonthlyItem/UnityEngine.RectTransform", "listMonthlyItem/meetingItem1/Mark/UnityEngine.RectTransform", "listMonthlyItem/meetingItem2/Mark/UnityEngine.RectTransform",
                    "listMonthlyItem/meetingItem3/Mark/UnityEngine.RectTransform",
                    "multiDaySessionItem/UnityEngine.RectTransform", "multiDaySessionItem/BoxCollider", "multiDaySessionItem/Title/TMPro.TextMeshProUGUI",
                    "multiDaySessionItem/HeadMark/UnityEngine.RectTransform", "multiSessionScrollContent/UnityEngine.RectTransform",
                    "multiDayRoot/UnityEngine.UI.LayoutElement", "tutorialSessionItem/Image/UnityEngine.UI.Image");
                public GameObject viverseForBusinessDevicePrefab => Get(nameof(viverseForBusinessDevicePrefab), "ViverseForBusinessDevice");
                public GameObject viversePortalEnterVersionDevicePrefab => Get(nameof(viversePortalEnterVersionDevicePrefab), "AltatroPortalEnterVersionDevice");
                public GameObject viversePublicSpaceDashboardDevicePrefab => Get(nameof(viversePublicSpaceDashboardDevicePrefab), "ViversePublicSpaceDashboardDevice", "AltatroPublicSpaceDashboardDevice");
                public GameObject viverseSuperAppPortalDevicePrefab => Get(nameof(viverseSuperAppPortalDevicePrefab), "AltatroSuperAppPortalDevice");
                public GameObject webAndVirtualDestopDevicePrefab => Get(nameof(webAndVirtualDestopDevicePrefab), "WebAndVirtualDestopDevice", "WebAndVirtualDesktopDevice");
                public GameObject whiteboardDevicePrefab => Get(nameof(whiteboardDevicePrefab), "WhiteboardDevice");
            }

            public class MovingToolPrefabs : PrefabsBase
            {
                public GameObject teleporterPrefab => Get(nameof(teleporterPrefab), "Teleporter");
            }

            public class DynamicBoard : PrefabsBase
            {
                public GameObject commonMsgBoard => Get(nameof(commonMsgBoard), "NewLobbyCommonDailogController");
                public GameObject ftuNewSelectBuildingUiPrefab => Get(nameof(ftuNewSelectBuildingUiPrefab), "VfbNewSelectContainerUiController", "VfbNewSelectContainerUiView");
                public GameObject ftuSelectBuildingUiPrefab => Get(nameof(ftuSelectBuildingUiPrefab), "VfbSelectContainerUiController");
                public GameObject ftuSelectOrgUiPrefab => Get(nameof(ftuSelectOrgUiPrefab), "VfbSelectOrgUiController");
            }

            public class TBDPrefabs : PrefabsBase
            {
                public GameObject avatarLoadingMenuPrefab => Get(nameof(avatarLoadingMenuPrefab), "AvatarLoadingBoardMenuController");
                public GameObject avatarMirrorPrefab => Get(nameof(avatarMirrorPrefab));
                public GameObject avatarSetupWayMenuPrefab => Get(nameof(avatarSetupWayMenuPrefab), "AvatarSetupWayMenuController");
                /// <summary>
                /// A separate template from MenuPrefabs.modelLoadingMenuPrefab: its key holds this
                /// category's name, and it also carries MaintainSize.
                /// </summary>
                public GameObject modelLoadingMenuPrefab => Get(nameof(modelLoadingMenuPrefab), "ModelLoadingBoardMenuController", "MaintainSize");
                public GameObject streamControllerPrefab => Get(nameof(streamControllerPrefab), "StreamController");
                public GameObject streamModelPrefab => Get(nameof(streamModelPrefab), "StreamingModel");
                public GameObject waitMenuPrefab => Get(nameof(waitMenuPrefab));
            }

            public class KeyboardPrefabs : PrefabsBase
            {
                // (the Chinese keyboards' candidate bar on a part of its own, shown with either keyboard)
                public GameObject uiKeyboardV3Prefab => Get(nameof(uiKeyboardV3Prefab), "MultiLanguageKeyboardController", "selectTextBox/SelectTextBoxController");
            }

            public class IndicatorPrefabs : PrefabsBase
            {
                public GameObject annotationIntersectArPlaneHintPrefab => Get(nameof(annotationIntersectArPlaneHintPrefab), "PDSNewAnnotationIntersectArPlaneHintView");
                public GameObject annotationPdsRecordingHintPrefab => Get(nameof(annotationPdsRecordingHintPrefab), "AnnotationPdsRecordingHintView");
                public GameObject fileBrowserIntersectArPlaneHintPrefab => Get(nameof(fileBrowserIntersectArPlaneHintPrefab));
                public GameObject modelPlacingMenuPrefab => Get(nameof(modelPlacingMenuPrefab), "ModelPlacingMenuController", "ParabolaPositionPointer");
                public GameObject operateAnnotationIndicatorPrefab => Get(nameof(operateAnnotationIndicatorPrefab), "AnnotationOperateIndicatorPair");
            }

            public class OfficePrefabs : PrefabsBase
            {
                public GameObject officePreparePrefab => Get(nameof(officePreparePrefab), "OfficePrepareMenuController");
            }

            public class PanelPrefabs : PrefabsBase
            {
                public GameObject panelHologramXLPrefab => Get(nameof(panelHologramXLPrefab));
                public GameObject panelXLPrefab => Get(nameof(panelXLPrefab));
            }

            public class BtnPrefabs : PrefabsBase
            {
                public GameObject btnHintPrefab => Get(nameof(btnHintPrefab), "TextMeshPro");
                public GameObject contentBtn2TemplatePrefab => Get(nameof(contentBtn2TemplatePrefab));
                public GameObject contentBtnTemplatePrefab => Get(nameof(contentBtnTemplatePrefab));
            }

            public class PDSFloatingUiPrefabs : PrefabsBase
            {
                public GameObject pds360ImgSphereTemplate => Get(nameof(pds360ImgSphereTemplate), "PDS360ImageSphereObjController");
            }

            public class WebviewPrefabs : PrefabsBase
            {
                public GameObject legalWebview => Get(nameof(legalWebview), "IWebViewController");
                public GameObject webViewSpawnerPrefab => Get(nameof(webViewSpawnerPrefab), "WebView", "CursorPresenter", "WebViewActionsController", "VRMeetingNewWebViewUISpawner");
            }

            public class HandTrackingPrefabs : PrefabsBase
            {
                public GameObject handMenuPrefab => Get(nameof(handMenuPrefab), "HandTrackingHandMenuController");
                public GameObject pinchTeleportRotateUIPrefab => Get(nameof(pinchTeleportRotateUIPrefab), "HandTrackingPinchRotateUIView");
                public GameObject teleportCircularProgressBarPrefab => Get(nameof(teleportCircularProgressBarPrefab), "CircleFillHandler");
                public GameObject teleportRotateUIPrefab => Get(nameof(teleportRotateUIPrefab), "HandTrackingRotateUIView");
            }

            public class NotificationPrefabs : PrefabsBase
            {
                public GameObject performanceInfoHudPrefabTemplate => Get(nameof(performanceInfoHudPrefabTemplate));
            }
        }

        /// <summary>
        /// One instance per category. The templates are named after the category's class, not after
        /// this field or this manager, so a second manager asks for the same keys.
        /// </summary>
        public readonly PrefabsCategory.NewLobbyMenuPrefabs NewLobbyMenuPrefabsCategory = new PrefabsCategory.NewLobbyMenuPrefabs();
        public readonly PrefabsCategory.VFXPrefabs VFXPrefabsCategory = new PrefabsCategory.VFXPrefabs();
        public readonly PrefabsCategory.MenuPrefabs MenuPrefabsCategory = new PrefabsCategory.MenuPrefabs();
        public readonly PrefabsCategory.ToolPrefabs ToolPrefabsCategory = new PrefabsCategory.ToolPrefabs();
        public readonly PrefabsCategory.PropPrefabs PropPrefabsCategory = new PrefabsCategory.PropPrefabs();
        public readonly PrefabsCategory.AltatrorelatedPrefabs AltatrorelatedPrefabsCategory = new PrefabsCategory.AltatrorelatedPrefabs();
        public readonly PrefabsCategory.PDSStackUiPrefabs PDSStackUiPrefabsCategory = new PrefabsCategory.PDSStackUiPrefabs();
        public readonly PrefabsCategory.ViverserelatedPrefabs ViverserelatedPrefabsCategory = new PrefabsCategory.ViverserelatedPrefabs();
        public readonly PrefabsCategory.DevicePrefabs DevicePrefabsCategory = new PrefabsCategory.DevicePrefabs();
        public readonly PrefabsCategory.MovingToolPrefabs MovingToolPrefabsCategory = new PrefabsCategory.MovingToolPrefabs();
        public readonly PrefabsCategory.DynamicBoard DynamicBoardCategory = new PrefabsCategory.DynamicBoard();
        public readonly PrefabsCategory.TBDPrefabs TBDPrefabsCategory = new PrefabsCategory.TBDPrefabs();
        public readonly PrefabsCategory.KeyboardPrefabs KeyboardPrefabsCategory = new PrefabsCategory.KeyboardPrefabs();
        public readonly PrefabsCategory.IndicatorPrefabs IndicatorPrefabsCategory = new PrefabsCategory.IndicatorPrefabs();
        public readonly PrefabsCategory.OfficePrefabs OfficePrefabsCategory = new PrefabsCategory.OfficePrefabs();
        public readonly PrefabsCategory.PanelPrefabs PanelPrefabsCategory = new PrefabsCategory.PanelPrefabs();
        public readonly PrefabsCategory.BtnPrefabs BtnPrefabsCategory = new PrefabsCategory.BtnPrefabs();
        public readonly PrefabsCategory.PDSFloatingUiPrefabs PDSFloatingUiPrefabsCategory = new PrefabsCategory.PDSFloatingUiPrefabs();
        public readonly PrefabsCategory.WebviewPrefabs WebviewPrefabsCategory = new PrefabsCategory.WebviewPrefabs();
        public readonly PrefabsCategory.HandTrackingPrefabs HandTrackingPrefabsCategory = new PrefabsCategory.HandTrackingPrefabs();
        public readonly PrefabsCategory.NotificationPrefabs NotificationPrefabsCategory = new PrefabsCategory.NotificationPrefabs();
    }
}
