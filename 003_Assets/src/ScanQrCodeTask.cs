/*
 * Runs one QR-code scan through the headset's front camera and reports the result on the event bus
 * as a RoomIdAndHostPartCodeEvent. Enabling the component starts ScaningCoroutine and registers a
 * stop command on four controller buttons. About once a second the coroutine grabs a camera frame,
 * copies it into a readable texture, decodes it with ZXing and parses the text with ParseInfo. The
 * coroutine's end and the user's stop each publish one event, disable the front camera and mark
 * the task Complete. Textures are reused between passes and freed in OnDisable and OnDestroy.
 */
using System;
using System.Collections;
using UnityEngine;

public class ScanQrCodeTask: CommonComponent.GameTaskBase
{
    /// <summary>
    /// A non-null handle means a scan is running; StopScaningQrCode uses it to decide whether to
    /// mark the task complete.
    /// </summary>
    private Coroutine scaningCoroutine = null;
    /// <summary>
    /// One cached wait object is reused on each pass instead of allocating a new one.
    /// </summary>
    private WaitForSeconds waitOneSec = new WaitForSeconds(1.0f); 

    /// <summary>
    /// Created on the first scan and reused by every later one.
    /// </summary>
    private ZXing.BarcodeReader codeReader = null;
    private Texture2D texture2D;

    private const float waitPeriod = 1.0f;
    /// <summary>
    /// This limits loop passes rather than measured time: each pass adds 1 and then waits a second,
    /// so the scan runs about a minute plus processing time.
    /// </summary>
    private const float timeLimit = 60.0f;

    /// <summary>
    /// Localization keys are read by index: 0 when the user stops, 3 on time-out, 4 when nothing
    /// usable was decoded, and 5 as the prefix for each unrecognised segment in ParseInfo.
    /// </summary>
    readonly string[] errorL10NKeys = { "STRING_QrCodeTaskErr_UserTermScan", 
        "STRING_QrCodeTaskErr_CamNotEnable_Steam",
        "STRING_QrCodeTaskErr_CamNotEnable_Wave", 
        "STRING_QrCodeTaskErr_TimedOut",
        "STRING_QrCodeTaskErr_UnknownErr",
        "STRING_QrCodeTaskErr_UnknownStr"
        };

    /// <summary>
    /// Set in OnEnable and nulled in OnDisable, or after a successful scan on headsets outside the
    /// VivePro/VivePro2/Horus group. A null value means no stop command is registered.
    /// </summary>
    private VRMeeting.Commands.StopQRCodeScanningCommand stopQrCodeScanningCommand = null;

    void OnEnable()
    {
        Debug.Log("[ScanQrCodeTask][OnEnable]");
        
        CreateScanOverlay();
        // StartCoroutine runs the first pass at once, so one frame is grabbed before the stop
        // command is registered below.
        ScanQrCode();

        // Only registers when no command remains from earlier, so the callback is never subscribed
        // twice.
        if (stopQrCodeScanningCommand == null)
        {
            Debug.Log("[ScanQrCodeTask][OnEnable] Try to register stopQrCodeScanningCommand");
            stopQrCodeScanningCommand = new VRMeeting.Commands.StopQRCodeScanningCommand();
            stopQrCodeScanningCommand.CurrentTriggerHand = VRMeeting.Commands.Command.TriggerHand.Either;

            stopQrCodeScanningCommand.StopQrCodeScanCallback += UserTerminateQrCodeScan;
            RegStopQrCodeScanningCommand();
        }
    }

    void RegStopQrCodeScanningCommand()
    {
        // If the hotkey manager does not exist yet, nothing is registered and nothing retries
        // later.
        if (null != VRMeeting.VRMeetingControllerHotKeyManager.instance && stopQrCodeScanningCommand != null)
        {
            VRMeeting.VRMeetingControllerHotKeyManager.instance.RegisterAppMenuButtonCommand(stopQrCodeScanningCommand, VRMeeting.Commands.Command.TriggerHand.Either);
            VRMeeting.VRMeetingControllerHotKeyManager.instance.RegisterTouchPadWholeButtonCommand(stopQrCodeScanningCommand, VRMeeting.Commands.Command.TriggerHand.Either);
            VRMeeting.VRMeetingControllerHotKeyManager.instance.RegisterGripButtonCommand(stopQrCodeScanningCommand, VRMeeting.Commands.Command.TriggerHand.Either);
            VRMeeting.VRMeetingControllerHotKeyManager.instance.RegisterTriggerButtonCommand(stopQrCodeScanningCommand, VRMeeting.Commands.Command.TriggerHand.Either);
        }
    }

    void UnRegStopQrCodeScanningCommand()
    {
        if (null != VRMeeting.VRMeetingControllerHotKeyManager.instance && stopQrCodeScanningCommand != null)
        {
            VRMeeting.VRMeetingControllerHotKeyManager.instance.UnregisterAppMenuButtonCommand(stopQrCodeScanningCommand, VRMeeting.Commands.Command.TriggerHand.Either);
            VRMeeting.VRMeetingControllerHotKeyManager.instance.UnregisterTouchPadWholeButtonCommand(stopQrCodeScanningCommand, VRMeeting.Commands.Command.TriggerHand.Either);
            VRMeeting.VRMeetingControllerHotKeyManager.instance.UnregisterGripButtonCommand(stopQrCodeScanningCommand, VRMeeting.Commands.Command.TriggerHand.Either);
            VRMeeting.VRMeetingControllerHotKeyManager.instance.UnregisterTriggerButtonCommand(stopQrCodeScanningCommand, VRMeeting.Commands.Command.TriggerHand.Either);
        }
    }

    /// <summary>
    /// Publishes empty room and codes with the user-terminated text. Stopping the coroutine here
    /// keeps its own ending from publishing a second event or running its cleanup.
    /// </summary>
    void UserTerminateQrCodeScan()
    {
        Debug.Log("[ScanQrCodeTask::UserTerminateQrCodeScan]");
        CommonComponent.EventBus.TriggerEvent(new VRMeeting.Events.UI.ScannedQrCodeEvents.RoomIdAndHostPartCodeEvent(string.Empty, string.Empty, string.Empty, SmartLocalization.LanguageManager.Instance.GetTextValue(errorL10NKeys[0])));
        StopScaningQrCode();
        CommonComponent.VRSystem.instance.HmdManager.DisableFrontCamera();
    }

    void OnDisable()
    {
        Debug.Log("[ScanQrCodeTask][OnDisable]");
        // Freed so the next scan recreates them from the camera's current frame size; tempRt is
        // kept until OnDestroy.
        if (null != tempDumpTex)
        {
            Destroy(tempDumpTex);
            tempDumpTex = null;
        }
        if(null != texture2D)
        {
            Destroy(texture2D);
            texture2D = null;
        }
        DestroyScanOverlay();

        if (stopQrCodeScanningCommand != null)
        {
            Debug.Log("[ScanQrCodeTask][OnDisable] Try to unregister stopQrCodeScanningCommand");
            UnRegStopQrCodeScanningCommand();
            stopQrCodeScanningCommand.StopQrCodeScanCallback -= UserTerminateQrCodeScan;
        }
        // Nulled even when unregistering was skipped, so the next enable builds a fresh command.
        stopQrCodeScanningCommand = null;
    }

    void ScanQrCode()
    {
        if(codeReader == null)
        {
            codeReader = new ZXing.BarcodeReader();
        }

        // Stops any earlier scan first, so only one coroutine writes the shared textures at a
        // time.
        if(scaningCoroutine != null)
        {
            StopCoroutine(scaningCoroutine);
            scaningCoroutine = null;
        }

        scaningCoroutine = StartCoroutine(ScaningCoroutine());
    }

    public void StopScaningQrCode()
    {
        if(scaningCoroutine != null)
        {
            StopCoroutine(scaningCoroutine);
            scaningCoroutine = null;
            
            // Complete is set only if a scan was actually running.
            m_state = CommonComponent.GameTaskState.Complete;
        }
    }
    
    /// <summary>
    /// Scratch state for ScaningCoroutine: tempDumpTex holds the Horus half frame, the counter
    /// tracks consecutive null camera frames, and tempRt is the render target each frame is blitted
    /// into.
    /// </summary>
    Texture2D tempDumpTex = null;
    int emptyCamTextureCounter = 0;
    const int emptyCamTextureLimit = 3;
    RenderTexture tempRt;

    IEnumerator ScaningCoroutine()
    {
        Debug.Log("[ScanQrCodeTask][ScaningCoroutine]");
        bool tempIsScaning = true;
        emptyCamTextureCounter = 0;
        Texture tempCamTex = null;
        float tempTimer = 0;
        VRMeeting.Events.UI.ScannedQrCodeEvents.RoomIdAndHostPartCodeEvent tempMeetingData = null;
        while (tempIsScaning && tempTimer < timeLimit)
        {
            tempCamTex = CommonComponent.VRSystem.instance.HmdManager.GetFrontCamRenderTexture();
            // Trace: while frames stay null, the counter rises 0 to 4 over four passes. On the
            // fifth pass, 4 exceeds the limit of 3, so the else branch ends the scan whether or
            // not a frame arrived. Any non-null frame before that resets the counter to 0.
            if(emptyCamTextureCounter <= emptyCamTextureLimit && null == tempCamTex)
            {
                Debug.LogError("Get null camera texture " + " null, counter : " + emptyCamTextureCounter.ToString());
                emptyCamTextureCounter++;
            }
            else
            {
                if(emptyCamTextureCounter > emptyCamTextureLimit)
                {
                    Debug.LogWarning("Unable to get the camera texture");
                    tempIsScaning = false;
                    DestroyImmediate(tempCamTex);
                    tempCamTex = null;
                    break;
                }
                else
                {
                    emptyCamTextureCounter = 0;
                }
                // ReadPixels reads from RenderTexture.active, so the previous target is saved here
                // and restored once the pixels are copied.
                RenderTexture tempPrevRt = RenderTexture.active;
                // Sized from the first frame and reused on later passes and scans until OnDestroy;
                // Blit scales any differently sized frame into it.
                if (null == tempRt)
                {
                    tempRt = new RenderTexture(tempCamTex.width, tempCamTex.height, 32);
                    tempRt.name = "ScanQrCodeTask.tempRt";
                    tempRt.hideFlags = HideFlags.DontSave;
                }

                Graphics.Blit(tempCamTex, tempRt);
                RenderTexture.active = tempRt;

                if (null == texture2D)
                {
                    // Horus frames keep only the left half, so the readable texture is half as
                    // wide: a 1280x480 frame gives 640x480.
                    if (CommonComponent.VRSystem.instance.CurrentHeadSetDevice == CommonComponent.VRHeadSetDevice.Horus)
                    {
                        texture2D = new Texture2D((int)(tempCamTex.width * 0.5f), (int)(tempCamTex.height * 1.0f), TextureFormat.ARGB32, false);
                    }
                    else
                    {
                        texture2D = new Texture2D(tempCamTex.width, tempCamTex.height, TextureFormat.ARGB32, false);
                    }
                    texture2D.hideFlags = HideFlags.DontSave;
                    texture2D.name = "QRCodeTex";
                }

                Color32[] colors32;
                // Horus path: reads the left half into tempDumpTex, then flips it vertically so
                // row y lands on height-1-y (with 480 rows, row 0 goes to 479), then copies the
                // result into texture2D. The two textures made per pass are destroyed at its end;
                // tempDumpTex is kept.
                if (CommonComponent.VRSystem.instance.CurrentHeadSetDevice == CommonComponent.VRHeadSetDevice.Horus)
                {
                    Debug.Log("[ScanQrCodeTask][ScaningCoroutine] it's cosmos, try to get half texture");
                    if (null == tempDumpTex)
                    {
                        tempDumpTex = new Texture2D((int)(tempRt.width * 0.5f), (int)(tempRt.height * 1.0f));
                    }
                    tempDumpTex.ReadPixels(new Rect(0.0f, tempRt.height * 0, (int)(tempRt.width * 0.5f), tempRt.height * 1.0f), 0, 0);
                    tempDumpTex.Apply();

                    Texture2D tempFlipTex = new Texture2D(tempDumpTex.width, tempDumpTex.height);
                    int tempWidth = tempDumpTex.width;
                    int tempHeight = tempDumpTex.height;
                    for (int x = 0; x < tempWidth; x++)
                    {
                        for (int y = 0; y < tempHeight; y++)
                        {
                            tempFlipTex.SetPixel(x, tempHeight - y - 1, tempDumpTex.GetPixel(x, y));
                        }
                    }
                    tempFlipTex.Apply();
                    Color32[] tempFlipedColors = tempFlipTex.GetPixels32(0);

                    Texture2D tempHalfTex = new Texture2D((int)(tempRt.width * 0.5f), (int)(tempRt.height * 1.0f));
                    tempHalfTex.SetPixels32(tempFlipedColors);

                    // The requested size equals the texture's own size.
                    CommonComponent.Utils.TextureScale.Point(tempHalfTex, (int)(tempRt.width * 0.5f), (int)(tempRt.height * 1.0f));
                    Graphics.CopyTexture(tempHalfTex, 0, 0, texture2D, 0, 0);

                    Destroy(tempFlipTex);
                    Destroy(tempHalfTex);
                }
                else
                {
                    // Other headsets read the whole render target into texture2D at its origin.
                    texture2D.ReadPixels(new Rect(0.0f, 0.0f, tempRt.width, tempRt.height), 0, 0);
                    texture2D.Apply();
                }
                colors32 = texture2D.GetPixels32();
                RenderTexture.active = tempPrevRt;

                // A decode exception is logged and scanning goes on to the next pass, as it does
                // for a null result or empty text.
                try
                {
                    ZXing.Result tempResult = codeReader.Decode(colors32, texture2D.width, texture2D.height);
                    if (null == tempResult)
                    {
                        Debug.LogWarning("[ScanQrCodeTask][ScaningCoroutine] Decode QR code failed");
                    }
                    else
                    {
                        if (!string.IsNullOrEmpty(tempResult.Text))
                        {
                            // Any non-empty text ends the loop, even if ParseInfo finds no usable
                            // field; the checks after the loop decide whether it is accepted.
                            tempMeetingData = ParseInfo(tempResult.Text);
                            tempIsScaning = false;
                        }
                    }
                }
                catch(Exception e)
                {
                    Debug.LogError("[ScanQrCodeTask][ScaningCoroutine] Exception : " + e.Message);
                }
            }

            // The timer grows after decoding, so a code read on the 60th pass leaves it at 60, and
            // the branches below report that read as a time-out if it lacks a room id or codes.
            tempTimer += 1.0f;
            yield return waitOneSec;
        }
        
        // A scan is accepted only with a room id plus a host or participant code. Otherwise the
        // time-out text is sent if the pass limit was reached, then the parsed data as is, and
        // finally the unknown-error text when nothing was decoded, such as after the camera feed
        // was lost.
        if(tempMeetingData != null)
        {
            if(!string.IsNullOrEmpty(tempMeetingData.roomId))
            {
                if(!string.IsNullOrEmpty(tempMeetingData.hostCode) || !string.IsNullOrEmpty(tempMeetingData.participantCode))
                {
                    Debug.Log("[ScanQrCodeTask][ScaningCoroutine] Scanned room id : " + tempMeetingData.roomId);
                    //Disable Hostkey to let user to select participant code
                    if(CommonComponent.VRSystem.instance.CurrentHeadSetDevice == CommonComponent.VRHeadSetDevice.VivePro
                        || CommonComponent.VRSystem.instance.CurrentHeadSetDevice == CommonComponent.VRHeadSetDevice.VivePro2
                        || CommonComponent.VRSystem.instance.CurrentHeadSetDevice == CommonComponent.VRHeadSetDevice.Horus)
                    {
                        CommonComponent.EventBus.TriggerEvent(tempMeetingData);
                        CommonComponent.VRSystem.instance.HmdManager.DisableFrontCamera();
                    }
                    else
                    {
                        // Here the stop command is unregistered before publishing, so controller
                        // buttons can no longer cancel. On the three headsets above it stays
                        // registered until OnDisable.
                        if (stopQrCodeScanningCommand != null)
                        {
                            UnRegStopQrCodeScanningCommand();
                            stopQrCodeScanningCommand.StopQrCodeScanCallback -= UserTerminateQrCodeScan;
                            stopQrCodeScanningCommand = null;
                        }

                        CommonComponent.EventBus.TriggerEvent(tempMeetingData);
                        CommonComponent.VRSystem.instance.HmdManager.DisableFrontCamera();
                    }
                }
                else
                {
                    // The text had a room id but neither code: the parsed event, including any
                    // unknown-segment text, is published unless the pass limit was reached.
                    Debug.Log("[ScanQrCodeTask][ScaningCoroutine] Time out");
                    if (tempTimer >= timeLimit)
                    {
                        tempMeetingData = new VRMeeting.Events.UI.ScannedQrCodeEvents.RoomIdAndHostPartCodeEvent(string.Empty, string.Empty, string.Empty, SmartLocalization.LanguageManager.Instance.GetTextValue(errorL10NKeys[3]));
                    }
                    if (tempMeetingData == null)
                    {
                        tempMeetingData = new VRMeeting.Events.UI.ScannedQrCodeEvents.RoomIdAndHostPartCodeEvent(string.Empty, string.Empty, string.Empty, SmartLocalization.LanguageManager.Instance.GetTextValue(errorL10NKeys[4]));
                    }
                    CommonComponent.EventBus.TriggerEvent(tempMeetingData);
                    CommonComponent.VRSystem.instance.HmdManager.DisableFrontCamera();
                }
            }
            else
            {
                // The text had no room id; the same rule applies as in the branch above.
                Debug.Log("[ScanQrCodeTask][ScaningCoroutine] Time out");
                if (tempTimer >= timeLimit)
                {
                    tempMeetingData = new VRMeeting.Events.UI.ScannedQrCodeEvents.RoomIdAndHostPartCodeEvent(string.Empty, string.Empty, string.Empty, SmartLocalization.LanguageManager.Instance.GetTextValue(errorL10NKeys[3]));
                }
                if (tempMeetingData == null)
                {
                    tempMeetingData = new VRMeeting.Events.UI.ScannedQrCodeEvents.RoomIdAndHostPartCodeEvent(string.Empty, string.Empty, string.Empty, SmartLocalization.LanguageManager.Instance.GetTextValue(errorL10NKeys[4]));
                }
                CommonComponent.EventBus.TriggerEvent(tempMeetingData);
                CommonComponent.VRSystem.instance.HmdManager.DisableFrontCamera();
            }
        }
        else
        {
            // Nothing was decoded: either the passes ran out, giving the time-out text, or the
            // camera check ended the loop, giving the unknown-error text.
            Debug.Log("[ScanQrCodeTask][ScaningCoroutine] Time out");
            if(tempTimer >= timeLimit)
            {
                tempMeetingData = new VRMeeting.Events.UI.ScannedQrCodeEvents.RoomIdAndHostPartCodeEvent(string.Empty, string.Empty, string.Empty, SmartLocalization.LanguageManager.Instance.GetTextValue(errorL10NKeys[3]));
            }
            if(tempMeetingData == null)
            {
                tempMeetingData = new VRMeeting.Events.UI.ScannedQrCodeEvents.RoomIdAndHostPartCodeEvent(string.Empty, string.Empty, string.Empty, SmartLocalization.LanguageManager.Instance.GetTextValue(errorL10NKeys[4]));
            }
            CommonComponent.EventBus.TriggerEvent(tempMeetingData);
            CommonComponent.VRSystem.instance.HmdManager.DisableFrontCamera();
        }

        DestroyImmediate(tempCamTex);
        m_state = CommonComponent.GameTaskState.Complete;
    }

    VRMeeting.Events.UI.ScannedQrCodeEvents.RoomIdAndHostPartCodeEvent ParseInfo(string inStr)
    {
        string errStrings = string.Empty;
        string tempRoomIdStr = "";
        string tempHostPartCodeStr = "";
        string tempJustPartCodeStr = "";
        // Trace: "M:123|H:abc|X" gives room "123", host code "abc", an empty participant code, and
        // an error string of the localized prefix plus "X".
        string[] tempSplitedStrings = inStr.Split('|');
        for (int i = 0; i < tempSplitedStrings.Length; i++)
        {
            if (tempSplitedStrings[i].StartsWith("M:"))
            {
                // Keeps everything after the two-character prefix; a later segment with the same
                // prefix overwrites an earlier one.
                tempRoomIdStr = tempSplitedStrings[i].Substring(2, tempSplitedStrings[i].Length - 2);
            }
            else if (tempSplitedStrings[i].StartsWith("H:"))
            {
                tempHostPartCodeStr = tempSplitedStrings[i].Substring(2, tempSplitedStrings[i].Length - 2);
            }
            else if (tempSplitedStrings[i].StartsWith("P:"))
            {
                tempJustPartCodeStr = tempSplitedStrings[i].Substring(2, tempSplitedStrings[i].Length - 2);
            }
            else
            {
                // Unrecognised segments, including empty ones from a leading, trailing or doubled
                // '|', each add the prefix and the segment with no separator between entries.
                errStrings += SmartLocalization.LanguageManager.Instance.GetTextValue(errorL10NKeys[5]) + tempSplitedStrings[i];
                Debug.LogWarning(SmartLocalization.LanguageManager.Instance.GetTextValue(errorL10NKeys[5]) + tempSplitedStrings[i]);
            }
        }

        return new VRMeeting.Events.UI.ScannedQrCodeEvents.RoomIdAndHostPartCodeEvent(tempRoomIdStr, tempHostPartCodeStr, tempJustPartCodeStr, errStrings);
    }

    GameObject overlayGo = null;

    void CreateScanOverlay()
    {
    }

    void DestroyScanOverlay()
    {
        if(null != overlayGo)
        {
            Destroy(overlayGo);
            overlayGo = null;
        }
    }

    void Awake()
    {
        Debug.Log("[ScanQrCodeTask][Awake]");
    }

    void OnDestroy()
    {
        Debug.Log("[ScanQrCodeTask][OnDestroy]");
        // Releases the render target that is kept across scans.
        DestroyImmediate(tempRt);
        tempRt = null;
        DestroyImmediate(texture2D);
        texture2D = null;
    }
}
