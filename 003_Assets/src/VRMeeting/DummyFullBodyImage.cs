using System.Collections;
using System.Collections.Generic;
using System;
using System.IO;
using UnityEngine;
using UnityEngine.Networking;
using VRMeeting.AddressBook;
using VRMeeting.Events;
using VRMeeting.Events.VoiceChat;
using VRMeeting.Users;

namespace VRMeeting
{
    public class DummyFullBodyImage : MonoBehaviour
    {
        /// <summary>
        /// None hides the renderer and Stand shows one fixed tile. Walk cycles the frames, and
        /// Speak keeps the frame coroutine alive but stops changing the frame.
        /// </summary>
        public enum State
        {
            None,
            Stand,
            Walk,
            Speak
        }

        /// <summary>
        /// Result passed to InitTexture's callback. ERROR_NO_URL means the address book gave an
        /// empty URL, and ERROR_NEED_RETRY means the URL lookup or the download failed.
        /// </summary>
        public enum ResultState
        {
            SUCCESS,
            ERROR_NO_URL,
            ERROR_NEED_RETRY
        }

        /// <summary>
        /// Set and cleared by the voice chat handlers for this userId and cleared on enable. It is
        /// read when walking ends, to choose between Speak and Stand.
        /// </summary>
        [SerializeField] private bool isSpeaking = false;
        /// <summary>
        /// Yawed toward the face target each tick; its position is the origin of the direction to
        /// that target.
        /// </summary>
        [SerializeField] private Transform rigTransform;

        private Renderer mRenderer;
        private Transform faceTarget;
        private State state = State.None;
        private Vector3 moveDirection = Vector3.forward;
        private string userId = "";

        private float moveAngle = 0;
        private float moveSpeed = 0;

        /// <summary>
        /// Snapshot texture owned by this component; it is destroyed before a reload and in
        /// DestroyTexture.
        /// </summary>
        private Texture2D mTexture;
        private IEnumerator updateAnimateTextureCoroutine;

        /// <summary>
        /// Drives the renderer's local z scale and height. It starts at 1.65 and becomes the user's
        /// StandPoseHmdHeight plus 0.15 once the user is known.
        /// </summary>
        private float avatarHeight = 1.65f;

        private bool isMoveRight = true;
        /// <summary>
        /// Counts slow ticks while in Walk; once it passes 2, the state leaves Walk.
        /// </summary>
        private byte nonWalkCount = 0;
        private bool isMoveFront = false;
        /// <summary>
        /// Base tile index added to every frame. On the 4-column walk map it is 0 or 4 (first or
        /// second row); on the 2-column sit map it is 0 or 1 (first or second column).
        /// </summary>
        private int textureIndexPlus = 4;
        private static readonly int[] walkIndexs = { 0, 1, 2, 3 };

        [SerializeField] private Texture2D texureWalkTileMap;
        [SerializeField] private Texture2D textureSitTileMap;
        /// <summary>
        /// Size of one tile in UV units. It equals the texture scale, so the material shows exactly
        /// one tile: a 4×2 grid for standing, 2×1 for sitting.
        /// </summary>
        float textureOffsetUnitX = 0.25f;
        float textureOffsetUnitY = 0.5f;
        int textureColumns = 4;
        private bool isSitPose = false;
        private const float standTextureOffsetUnitX = 0.25f;
        private const float standTextureOffsetUnitY = 0.5f;
        private const float sitTextureOffsetUnitX = 0.5f;
        private const float sitTextureOffsetUnitY = 1f;
        private IEnumerator updatePoseCoroutine;
        /// <summary>
        /// Time and position recorded after each pose tick, so UpdateMoveTexture can derive speed
        /// and direction since the last tick.
        /// </summary>
        private float preUpdatePoseTime;
        private Vector3 prePosition = Vector3.zero;

        private void Awake()
        {
            mRenderer = GetComponent<Renderer>();
            if(isSitPose)
            {
                mRenderer.material.SetTextureScale("_MainTex",new Vector2(sitTextureOffsetUnitX, sitTextureOffsetUnitY));
                textureOffsetUnitX = sitTextureOffsetUnitX;
                textureOffsetUnitY = sitTextureOffsetUnitY;
                mRenderer.material.mainTexture = textureSitTileMap;
            }
            else
            {
                mRenderer.material.SetTextureScale("_MainTex", new Vector2(standTextureOffsetUnitX, standTextureOffsetUnitY));
                textureOffsetUnitX = standTextureOffsetUnitX;
                textureOffsetUnitY = standTextureOffsetUnitY;
                mRenderer.material.mainTexture = texureWalkTileMap;
            }
            // The starting base index 4 gives column 0 of the second row, which is offset (0,
            // 0.5).
            UpdateTextureOffset(textureIndexPlus);
        }

        /// <summary>
        /// Does anything only when the value changes. It swaps map, scale, column count and base
        /// index together, so that UpdateTextureOffset stays consistent with the shown map.
        /// </summary>
        public void EnableSitPose(bool bValue)
        {
            if(isSitPose != bValue)
            {
                isSitPose = bValue;
                if(isSitPose)
                {
                    // Before Awake the renderer is not yet fetched; the flag still changes, so
                    // Awake then picks the matching map.
                    if(mRenderer)
                    {
                        mRenderer.material.SetTextureScale("_MainTex",new Vector2(sitTextureOffsetUnitX, sitTextureOffsetUnitY));
                        textureOffsetUnitX = sitTextureOffsetUnitX;
                        textureOffsetUnitY = sitTextureOffsetUnitY;
                        mRenderer.material.mainTexture = textureSitTileMap;
                    }
                    // The sit map has no walk cycle, so frame cycling stops and a static tile is
                    // used.
                    textureIndexPlus = isMoveFront ? 1 : 0;
                    textureColumns = 2;
                    if(updateAnimateTextureCoroutine != null)
                    {
                        StopCoroutine(updateAnimateTextureCoroutine);
                        updateAnimateTextureCoroutine = null;
                    }
                }
                else
                {
                    if(mRenderer)
                    {
                        mRenderer.material.SetTextureScale("_MainTex",new Vector2(standTextureOffsetUnitX, standTextureOffsetUnitY));
                        textureOffsetUnitX = standTextureOffsetUnitX;
                        textureOffsetUnitY = standTextureOffsetUnitY;
                        mRenderer.material.mainTexture = texureWalkTileMap;
                    }
                    textureIndexPlus = isMoveFront ? 0 : 4;
                    textureColumns = 4;
                    // Returning to standing while walking restarts the frame cycle and returns,
                    // because the coroutine sets the offset on its first pass.
                    if(state == State.Walk)
                    {
                        if(updateAnimateTextureCoroutine == null)
                        {
                            updateAnimateTextureCoroutine = UpdateAnimateTextureCoroutine();
                            StartCoroutine(updateAnimateTextureCoroutine);
                        }
                        return;
                    }
                }
                UpdateTextureOffset(textureIndexPlus);
            }
        }

        public void SetGradientTintColor(Color colorA, Color colorB)
        {
            mRenderer.material.SetColor("_TopGradientTintColor", colorA);
            mRenderer.material.SetColor("_BottomGradientTintColor", colorB);
        }

        private void OnEnable()
        {
            isSpeaking = false;
        }

        private void OnDisable()
        {
        }

        /// <summary>
        /// Instances created by Renderer.material or materials are not freed with the object, so
        /// each one is destroyed here.
        /// </summary>
        private void OnDestroy()
        {
            Debug.Log("[DummyAnimateClip::OnDestroy]");
            foreach(Material material in mRenderer.materials)
            {
                Debug.Log("Destroy Material of Renderer, name:" + material.name);
                Destroy(material);
            }
        }

        /// <summary>
        /// Always true, so EnterStandState always makes a hidden renderer visible again.
        /// </summary>
        public bool IsTextureReady()
        {
            return true;
        }

        /// <summary>
        /// The coroutine started here sets no offset while in Speak, so the last shown frame stays
        /// until the state changes.
        /// </summary>
        private void EnterSpeakState()
        {
            if(state != State.Speak)
            {
                state = State.Speak;
                if(updateAnimateTextureCoroutine == null && !isSitPose)
                {
                    updateAnimateTextureCoroutine = UpdateAnimateTextureCoroutine();
                    StartCoroutine(updateAnimateTextureCoroutine);
                }
            }
        }

        private void EnterWalkState()
        {
            if(state != State.Walk)
            {
                state = State.Walk;
                if(updateAnimateTextureCoroutine == null && !isSitPose)
                {
                    updateAnimateTextureCoroutine = UpdateAnimateTextureCoroutine();
                    StartCoroutine(updateAnimateTextureCoroutine);
                }
            }
        }

        /// <summary>
        /// Stops frame cycling, shows the base tile, shows the renderer and starts pose ticks.
        /// StartUpdatePose runs even when already in Stand and does nothing if the ticks are
        /// already running.
        /// </summary>
        public void EnterStandState()
        {
            if(state != State.Stand)
            {
                if(updateAnimateTextureCoroutine != null)
                {
                    StopCoroutine(updateAnimateTextureCoroutine);
                    updateAnimateTextureCoroutine = null;
                }
                UpdateTextureOffset(textureIndexPlus);
                state = State.Stand;
                if(!mRenderer.enabled)
                {
                    mRenderer.enabled = IsTextureReady();
                }
            }
            StartUpdatePose();
        }

        /// <summary>
        /// Hides the renderer and stops pose ticks. Tracking resumes only through EnterStandState.
        /// </summary>
        public void EnterNoneState()
        {
            if(state != State.None)
            {
                if(updateAnimateTextureCoroutine != null)
                {
                    StopCoroutine(updateAnimateTextureCoroutine);
                    updateAnimateTextureCoroutine = null;
                }
                state = State.None;
                mRenderer.enabled = false;
            }
            StopUpdatePose();
        }

        private void UpdateTextureOffset(int textureIndex)
        {
            // The index maps to column index % columns and row index / columns (integer division).
            // For example, index 6 with 4 columns and 0.25×0.5 tiles gives offset (0.5, 0.5).
            mRenderer.material.SetTextureOffset("_MainTex", new Vector2(textureIndex % textureColumns * textureOffsetUnitX, textureIndex / textureColumns * textureOffsetUnitY));
        }

        private IEnumerator UpdateAnimateTextureCoroutine()
        {
            // Unscaled time keeps the cycle independent of Time.timeScale.
            float startAnimateTime = Time.unscaledTime;
            while (true)
            {
                if (state != State.Speak)
                {
                    // Elapsed seconds × 3 picks the frame. At 1.0 s the frame is 3, and at 1.4 s
                    // it is 4 % 4 = 0. With 0.333 s waits this advances about one frame per pass
                    // and wraps about every 1.33 s.
                    UpdateTextureOffset(walkIndexs[(int)((Time.unscaledTime - startAnimateTime) * 3) % walkIndexs.Length] + textureIndexPlus);
                }
                yield return new WaitForSeconds(0.333f);
            }
        }

        private void StartUpdatePose()
        {
            if (updatePoseCoroutine == null)
            {
                updatePoseCoroutine = UpdatePoseCoroutine();
                StartCoroutine(updatePoseCoroutine);
            }
        }

        private void StopUpdatePose()
        {
            if (updatePoseCoroutine != null)
            {
                StopCoroutine(updatePoseCoroutine);
                updatePoseCoroutine = null;
            }
        }

        /// <summary>
        /// UpdateMoveTexture runs before the time and position are recorded, so each tick compares
        /// against the previous tick.
        /// </summary>
        private IEnumerator UpdatePoseCoroutine()
        {
            while (true)
            {
                UpdateMoveTexture();
                preUpdatePoseTime = Time.unscaledTime;
                prePosition = transform.position;
                yield return new WaitForSeconds(AvatarDynamicUtils.DummyUpdateInterval);
            }
        }

        /// <summary>
        /// Events for other players are ignored; only this userId changes isSpeaking.
        /// </summary>
        private void OnOtherPlayerStartedSpeaking(VoiceChatOtherPlayerStartedSpeakingEvent theEvent)
        {
            if(theEvent.playerId == userId)
            {
                Debug.Log("[DummyAnimateClip::OnOtherPlayerStartedSpeaking][" + userId + "]");
                isSpeaking = true;
            }
        }

        private void OnOtherPlayerStoppedSpeaking(VoiceChatOtherPlayerStoppedSpeakingEvent theEvent)
        {
            if(theEvent.playerId == userId)
            {
                Debug.Log("[DummyAnimateClip::OnOtherPlayerStoppedSpeaking][" + userId + "]");
                isSpeaking = false;
            }
        }

        /// <summary>
        /// The callback fires synchronously on a cache hit, or later after the URL lookup and
        /// download.
        /// </summary>
        public void InitTexture(AvatarDynamicHandler handler, Action<ResultState> onFinish)
        {
            // Any earlier snapshot is destroyed so a reload does not keep the old texture alive.
            if(mTexture != null)
            {
                Destroy(mTexture);
                mTexture = null;
            }

            // Resolving the cache path also creates the cache folder if it is absent.
            if(File.Exists(GetTextureDataFileName()))
            {
                try
                {
                    Debug.Log("[DummyAnimateClip::InitTexture][" + userId + "] load Texture from disk");
                    byte[] bytes = File.ReadAllBytes(GetTextureDataFileName());
                    // The 2×2 size is a placeholder; LoadImage resizes the texture to the decoded
                    // PNG.
                    Texture2D removeColorAlphaLessThanHalfTexture = new Texture2D(2, 2);
                    removeColorAlphaLessThanHalfTexture.LoadImage(bytes);
                    mTexture = removeColorAlphaLessThanHalfTexture;
                    User cachedUser = VRMeetingDataManager.instance.UsersData.GetOnlineUser(userId);
                    if(cachedUser != null)
                    {
                        // If the user is not online, the height keeps its previous value.
                        avatarHeight = cachedUser.StandPoseHmdHeight + 0.15f;
                    }
                    ApplySnapshotLayout(mTexture);
                    mRenderer.material.mainTexture = mTexture;
                    // The renderer becomes visible only outside None, so an avatar hidden before
                    // the load stays hidden.
                    mRenderer.enabled = state != State.None;
                    onFinish(ResultState.SUCCESS);
                    return;
                }
                catch(Exception ex)
                {
                    Debug.LogError("[DummyAnimateClip::InitTexture][" + userId + "] load Texture, error=" + ex.Message);
                }
            }

            User user = VRMeetingDataManager.instance.UsersData.GetOnlineUser(userId);
            avatarHeight = user.StandPoseHmdHeight + 0.15f;
            GetSnapshotUrl((string url) =>
            {
                if(!string.IsNullOrEmpty(url))
                {
                    // The download runs as a coroutine on the handler, so its lifetime follows the
                    // handler rather than this component.
                    handler.StartCoroutine(GetTextureRequest(url, (Texture2D texture2D) =>
                    {
                        if(texture2D == null)
                        {
                            mRenderer.enabled = false;
                            onFinish(ResultState.ERROR_NEED_RETRY);
                        }
                        else
                        {
                            Debug.Log("[DummyAnimateClip::GetTextureRequest][" + userId + "] texture2D=" + texture2D.width + "x" + texture2D.height);
                            
                            ApplySnapshotLayout(texture2D);

                            mTexture = texture2D;
                            // Saving the PNG lets the next InitTexture for this user load from
                            // disk.
                            File.WriteAllBytes(GetTextureDataFileName(), mTexture.EncodeToPNG());
                            mRenderer.material.mainTexture = mTexture;
                            mRenderer.enabled = state != State.None;
                            onFinish(ResultState.SUCCESS);
                        }
                    }));
                }
                else
                {
                    mRenderer.enabled = false;
                    // A null URL means the avatar data request failed and can be retried; an empty
                    // URL means the user has no snapshot.
                    if(url == null)
                    {
                        onFinish(ResultState.ERROR_NEED_RETRY);
                    }
                    else
                    {
                        onFinish(ResultState.ERROR_NO_URL);
                    }
                }
            });
        }

        /// <summary>
        /// Crops the texture vertically to the rows that hold any pixel with alpha above 0.1,
        /// centres it horizontally, and sizes the renderer from avatarHeight.
        /// </summary>
        private void ApplySnapshotLayout(Texture2D texture2D)
        {
            // Unity returns pixels row by row, starting from the bottom row. The first opaque
            // index therefore lies in the lowest opaque row and the last in the highest.
            Color[] colorData = texture2D.GetPixels();
            int firstPixelIndex = 0;
            for(int i = 0 ; i < colorData.Length ; i++)
            {
                if(colorData[i].a > 0.1f)
                {
                    firstPixelIndex = i;
                    break;
                }
            }
            // If no pixel passes, first stays 0 and last stays Length - 1, which gives yScale 1
            // and yOffset 0, the full image.
            int lastPixelIndex = colorData.Length - 1;
            for(int i = colorData.Length - 1 ; i >= 0 ; i--)
            {
                if(colorData[i].a > 0.1f)
                {
                    lastPixelIndex = i;
                    break;
                }
            }

            Debug.Log("[DummyAnimateClip::ApplySnapshotLayout][" + userId + "] firstPixel=" + firstPixelIndex + ", lastPixel=" + lastPixelIndex);

            // The integer divisions count whole empty rows. For a 100×200 image with first 1050
            // and last 18949, there are 10 empty rows at the bottom and 10 at the top, so yScale =
            // 1 - 20/200 = 0.9 and yOffset = 10/200 = 0.05.
            float yScale = 1 - (((colorData.Length - lastPixelIndex - 1) / texture2D.width) + (firstPixelIndex / texture2D.width)) / (float)texture2D.height;
            float yOffset = firstPixelIndex / texture2D.width / (float)texture2D.height;
            Debug.Log("[DummyAnimateClip::ApplySnapshotLayout][" + userId + "] yScale=" + yScale);
            Debug.Log("[DummyAnimateClip::ApplySnapshotLayout][" + userId + "] yOffset=" + yOffset);

            // With the default height of 1.65, the z scale becomes 0.165 and the local y becomes
            // 0.825.
            mRenderer.transform.localScale = new Vector3(mRenderer.transform.localScale.x, mRenderer.transform.localScale.y, avatarHeight / 10);
            mRenderer.transform.localPosition = new Vector3(mRenderer.transform.localPosition.x, avatarHeight / 2, mRenderer.transform.localPosition.z);

            // Both crops are centred: 0.28 + 0.44 + 0.28 = 1 for the 1312×1320 size, and 0.2 + 0.6
            // + 0.2 = 1 otherwise.
            if (texture2D.width == 1312 && texture2D.height == 1320)
            {
                mRenderer.material.SetTextureScale("_MainTex", new Vector2(0.44f, yScale));
                mRenderer.material.SetTextureOffset("_MainTex", new Vector2(0.28f, yOffset));
            }
            else
            {
                mRenderer.material.SetTextureScale("_MainTex", new Vector2(0.6f, yScale));
                mRenderer.material.SetTextureOffset("_MainTex", new Vector2(0.2f, yOffset));
            }
        }

        /// <summary>
        /// A cached URL is returned at once. Otherwise the avatar data is requested and the URL
        /// read again; a failed request reports null.
        /// </summary>
        private void GetSnapshotUrl(Action<string> onGetUrl)
        {
            string url = VRMeetingAddressBookAvatarUrlManager.instance.GetUserAvatarSnapshotUrl(userId);
            if(string.IsNullOrEmpty(url))
            {
                VRMeetingAddressBookAvatarUrlManager.instance.GetUserAvatarData(new string[]{userId}, () =>
                {
                    string newUrl = VRMeetingAddressBookAvatarUrlManager.instance.GetUserAvatarSnapshotUrl(userId);
                    Debug.Log("[DummyAnimateClip::GetSnapshotUrl][" + userId + "] OnSuccess, url:" + newUrl);
                    onGetUrl(newUrl);
                },
                (errorMsg) =>
                {
                    Debug.Log("[DummyAnimateClip::GetSnapshotUrl][" + userId + "] OnFailure, error:" + errorMsg);
                    onGetUrl(null);
                });
            }
            else
            {
                onGetUrl(url);
            }
        }

        /// <summary>
        /// Any non-success result yields null. The request is disposed after the callback returns.
        /// </summary>
        private IEnumerator GetTextureRequest(string url, Action<Texture2D> onGetTexture)
        {
            using(UnityWebRequest uwr = UnityWebRequestTexture.GetTexture(url))
            {
                Debug.Log("[DummyAnimateClip::GetTextureRequest][" + userId + "] Start SendWebRequest");
                yield return uwr.SendWebRequest();
                Debug.Log("[DummyAnimateClip::GetTextureRequest][" + userId + "] End SendWebRequest");

                if(uwr.result != UnityWebRequest.Result.Success)
                {
                    Debug.Log("[DummyAnimateClip::GetTextureRequest][" + userId + "] OnFailure, error:" + uwr.error);
                    onGetTexture(null);
                }
                else
                {
                    Debug.Log("[DummyAnimateClip::GetTextureRequest][" + userId + "] OnSuccess");
                    onGetTexture(DownloadHandlerTexture.GetContent(uwr));
                }
            }
        }

        /// <summary>
        /// The cache file is the userId followed by .png in the snapshot folder. The folder is
        /// created here because GetTextureDataDirectory only ensures its parent.
        /// </summary>
        private string GetTextureDataFileName()
        {
            string directoryPath = GetTextureDataDirectory();
            if(!Directory.Exists(directoryPath))
            {
                Directory.CreateDirectory(directoryPath);
            }

            return Path.Combine(directoryPath, userId + ".png");
        }

        private static string GetTextureDataDirectory()
        {
            string directoryPath = Application.temporaryCachePath;
            if(!Directory.Exists(directoryPath))
            {
                Directory.CreateDirectory(directoryPath);
            }
            directoryPath = Path.Combine(directoryPath, "avatars_snapshot");
            return directoryPath;
        }
        /// <summary>
        /// Removes every cached snapshot recursively; errors are logged, not thrown.
        /// </summary>
        public static void DeleteTextureDataDirectory()
        {
            try
            {
                if(Directory.Exists(GetTextureDataDirectory()))
                {
                    Directory.Delete(GetTextureDataDirectory(), true);
                }
            }
            catch(Exception ex)
            {
                Debug.LogError("[DummyAnimateClip::DeleteTextureDataDirectory] error=" + ex.Message);
            }
        }

        /// <summary>
        /// Acts only while a snapshot is held, and hides the renderer so no empty material shows.
        /// </summary>
        public void DestroyTexture()
        {
            if(mTexture != null)
            {
                Destroy(mTexture);
                mRenderer.material.mainTexture = null;
                mTexture = null;
                mRenderer.enabled = false;
            }
        }

        /// <summary>
        /// Blits into a temporary render target and reads it back with ReadPixels, which reads from
        /// RenderTexture.active. The previous active target is restored afterwards so other
        /// rendering is unaffected.
        /// </summary>
        private Texture2D ResizeTexture2D(Texture2D texture2D, int targetX, int targetY)
        {
            RenderTexture rt = new RenderTexture(targetX, targetY, 24);
            RenderTexture activeRT = RenderTexture.active;
            RenderTexture.active = rt;
            Graphics.Blit(texture2D, rt);
            Texture2D result = new Texture2D(targetX, targetY);
            result.name = "AvatarAnimateClip (Copy)";
            result.ReadPixels(new Rect(0, 0, targetX, targetY), 0, 0);
            result.Compress(false);
            result.Apply(true);
            RenderTexture.active = activeRT;
            Destroy(rt);
            return result;
        }

        public void SetUserId(string userId)
        {
            this.userId = userId;
        }

        public void SetFaceTarget(Transform tf)
        {
            faceTarget = tf;
        }

        /// <summary>
        /// Exits at once in None. Otherwise it yaws toward the target, measures speed, updates
        /// direction, mirroring and base tile, and decides the state.
        /// </summary>
        public void UpdateMoveTexture()
        {
            if (state == State.None)
                return;
            
            float currentTime = Time.unscaledTime;
            float updateInterval = currentTime - preUpdatePoseTime;

            // An interval of zero would divide by zero, so the movement step is skipped and only
            // the state check runs.
            if (updateInterval > 0)
            {
                LookAt(faceTarget.position);

                moveSpeed = Vector3.Distance(transform.position, prePosition) / updateInterval;
                // Below the threshold the last direction is kept, so small jitter does not flip or
                // re-tile the image.
                if (moveSpeed > AvatarDynamicUtils.DUMMY_ANIMATE_CLIP_THRESHOLD)
                {
                    moveDirection = transform.position - prePosition;
                }

                // Signed yaw from the move direction to the horizontal vector from the rig to the
                // face target. A positive value means isMoveRight.
                moveAngle = Vector3.SignedAngle(moveDirection, new Vector3(faceTarget.position.x - rigTransform.position.x, 0,
                                faceTarget.position.z - rigTransform.position.z), Vector3.up);

                // The x scale sign is kept equal to isMoveRight, mirroring the image when the side
                // changes.
                if (isMoveRight != (moveAngle > 0))
                {
                    isMoveRight = !isMoveRight;
                    if ((transform.localScale.x > 0) != isMoveRight)
                    {
                        transform.localScale = new Vector3(-transform.localScale.x, transform.localScale.y, transform.localScale.z);
                    }
                }

                //forwark <-> backward
                if (isMoveFront == (moveAngle > -90 && moveAngle < 90))
                {
                    // isMoveFront ends up as the negation of "angle within ±90°", so it is true
                    // when the move direction points away from the face target.
                    isMoveFront = !isMoveFront;
                    if (isSitPose)
                    {
                        textureIndexPlus = isMoveFront ? 1 : 0;
                        UpdateTextureOffset(textureIndexPlus);
                    }
                    else
                    {
                        textureIndexPlus = isMoveFront ? 0 : 4;

                        // In Walk the frame coroutine picks up the new base on its next pass; in
                        // Speak the frame is left as it is.
                        if (state == State.Stand)
                        {
                            UpdateTextureOffset(textureIndexPlus);
                        }
                    }
                }

                // A fast tick always returns to Walk and resets the slow-tick count.
                if (moveSpeed > AvatarDynamicUtils.DUMMY_ANIMATE_CLIP_THRESHOLD)
                {
                    EnterWalkState();
                    nonWalkCount = 0;
                    return;
                }
            }

            //Check State
            if (state == State.Walk)
                nonWalkCount += 1;
            // The count rises only in Walk and is reset by a fast tick. Switching between Speak
            // and Stand here therefore begins after a walk has ended, and the count then stays at
            // 3 while the state is not Walk.
            if (nonWalkCount > 2)
            {
                if (isSpeaking)
                {
                    EnterSpeakState();
                }
                else
                {
                    EnterStandState();
                }
            }
        }

        private void LookAt(Vector3 walkerForwardPosition)
        {
            rigTransform.LookAt(new Vector3(walkerForwardPosition.x, rigTransform.position.y, walkerForwardPosition.z));
        }
    }
}
