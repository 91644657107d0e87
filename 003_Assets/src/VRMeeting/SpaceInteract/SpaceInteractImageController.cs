/*
 * Shows a copy of a scene image inside the space when its button is pressed. It hides that copy on
 * a stop request or on a broadcast CloseImageEvent. SetSource stores the controller id, the source
 * name and the local placement of the copy. ShowImage then either reactivates the existing copy,
 * or instantiates the SpaceInteractImage prefab under this object and fills its Canvas/Image
 * sprite. The sprite comes from the serialized sourceImage when that is assigned, and otherwise
 * from an Image on a scene object found by the stored name. The isExecuting flag records whether
 * the copy is showing, and the base class reads it when a new player joins.
 */
using UnityEngine;
using VRMeeting.Menu.InteractionMenu;
using CommonComponent;
using UnityEngine.UI;

namespace VRMeeting.SpaceInteract
{
    /// <summary>
    /// Empty marker event; each enabled image controller hides its copy when this event arrives on
    /// the bus.
    /// </summary>
    [System.Serializable]
    public class CloseImageEvent { }

    public class SpaceInteractImageController : SpaceInteractObjectBase
    {
        /// <summary>
        /// When assigned, its sprite is used directly and the by-name scene lookup in SetImage is
        /// skipped.
        /// </summary>
        public Image sourceImage;

        /// <summary>
        /// The instantiated prefab copy. After the first show it is only activated or deactivated,
        /// so its sprite is assigned only once.
        /// </summary>
        private GameObject interactObj;
        private string imageName = "";
        /// <summary>
        /// True while the copy is showing. On first show it is set only after a sprite has been
        /// assigned successfully.
        /// </summary>
        private bool isExecuting = false;
        /// <summary>
        /// Local position, Euler rotation and scale given to the copy under this controller. These
        /// keep their zero defaults unless SetSource supplies values.
        /// </summary>
        private Vector3 sourcePos = Vector3.zero;
        private Vector3 sourceRot = Vector3.zero;
        private Vector3 sourceSca = Vector3.zero;

        /// <summary>
        /// The subscription follows the enabled state, so a disabled controller ignores
        /// CloseImageEvent.
        /// </summary>
        private void OnEnable()
        {
            EventBus.StartListeningEvent<CloseImageEvent>(OnCloseImageEvent);
        }

        private void OnDisable()
        {
            EventBus.StopListeningEvent<CloseImageEvent>(OnCloseImageEvent);
        }

        /// <summary>
        /// When true, the master client sends this controller's id to each player who joins.
        /// </summary>
        protected override bool IsExecuting()
        {
            return isExecuting;
        }

        /// <summary>
        /// An image has no playback position, so the time synced to joiners is always 0.
        /// </summary>
        protected override double GetPlayingTime()
        {
            return 0;
        }

        private void OnCloseImageEvent(CloseImageEvent evt)
        {
            Debug.Log("[SpaceInteractImageController]:[OnCloseImageEvent]");
            CloseImage();
        }

        public void SetSource(int nId, Transform parent, GameObject goBtn, string sourceName, Vector3 pos, Vector3 ro, Vector3 sca)
        {
            Debug.Log("[SpaceInteractImageController]:[SetSource]: " + sourceName);

            // There is no time-taking action here, so a remote executing event falls back to
            // ShowImage, and CloseImage becomes the stop action.
            SetControllerActions(nId.ToString(), ShowImage, null, CloseImage);

            SetBtnClickListener(goBtn);

            // The controller itself sits at the parent's origin with unit scale; the pos, ro and
            // sca values are applied to the copy instead.
            this.transform.SetParent(parent);

            this.transform.localPosition = Vector3.zero;
            this.transform.localEulerAngles = Vector3.zero;
            this.transform.localScale = new Vector3(1, 1, 1);

            imageName = sourceName;
            sourcePos = pos;
            sourceRot = ro;
            sourceSca = sca;
        }

        public void ShowImage()
        {
            Debug.Log("[SpaceInteractImageController]:[ShowImage]");

            // On the reuse path the sprite is not read again; the copy is just shown and marked as
            // executing.
            if (interactObj != null)
            {
                Debug.Log("[SpaceInteractImageController]:[ShowImage]: interactObj.SetActive(true)");
                interactObj.SetActive(true);
                isExecuting = true;
                return;
            }

            // CloneObject fails only when the prefab cannot be loaded; in that case nothing is
            // shown and isExecuting is left unchanged.
            if (CloneObject())
            {
                if (null == sourceImage)
                {
                    SetImage();
                }
                else
                {
                    SetupImage();
                }
            }
        }

        /// <summary>
        /// Serves as the stop action and as the bus handler. Before any show has happened, it only
        /// clears the flag.
        /// </summary>
        private void CloseImage()
        {
            Debug.Log("[SpaceInteractImageController]:[CloseImage]");
            isExecuting = false;

            if (interactObj != null)
            {
                interactObj.SetActive(false);
            }
        }

        /// <summary>
        /// Loads the prefab from Resources and creates the copy as a child of this controller,
        /// using the stored local placement. It returns false only when the prefab is missing.
        /// </summary>
        private bool CloneObject()
        {
            Debug.Log("[SpaceInteractImageController]:[CloneObject]");

            Object templateObj = Resources.Load("SpaceInteractPrefabs/SpaceInteractImage");

            if (templateObj == null)
            {
                Debug.LogError("[SpaceInteractImageController]:[CloneObject]: Can't find prefab template");
                return false;
            }

            // Makes sure at most one copy exists under this controller.
            if (interactObj != null)
            {
                Destroy(interactObj);
                interactObj = null;
            }

            // Because the copy is parented to this transform, the stored placement is relative to
            // the controller, which itself sits at the parent's origin.
            interactObj = Instantiate(templateObj) as GameObject;
            interactObj.transform.SetParent(this.transform);
            interactObj.transform.localPosition = this.sourcePos;
            interactObj.transform.localEulerAngles = this.sourceRot;
            interactObj.transform.localScale = this.sourceSca;

            return true;
        }

        /// <summary>
        /// GameObject.Find matches only active objects. Each failed step logs an error and returns,
        /// leaving isExecuting false.
        /// </summary>
        private void SetImage()
        {
            Debug.Log("[SpaceInteractImageController]:[SetImage]: " + imageName);

            if (interactObj == null)
            {
                Debug.LogError("[SpaceInteractImageController]:[SetImage]: Can't find image object");
                return;
            }

            Image image = interactObj.transform.Find("Canvas/Image").GetComponent<Image>();

            if (image == null)
            {
                Debug.LogError("[SpaceInteractImageController]:[SetImage]: Can't find image component");
                return;
            }

            GameObject goSource = GameObject.Find(imageName);

            if (goSource == null)
            {
                Debug.LogError("[SpaceInteractImageController]:[SetImage]: Can't find source object");
                return;
            }

            Image imageSource = goSource.GetComponent<Image>();
            if (imageSource == null)
            {
                Debug.LogError("[SpaceInteractImageController]:[SetImage]: Can't find source image");
                return;
            }

            // The sprite reference is shared with the source Image.
            image.sprite = imageSource.sprite;

            isExecuting = true;
        }

        /// <summary>
        /// Same steps as SetImage, except that the sprite comes from the serialized sourceImage
        /// instead of a by-name lookup.
        /// </summary>
        private void SetupImage()
        {
            Debug.Log("[SpaceInteractImageController]:[SetupImage]");

            if (sourceImage == null)
            {
                Debug.LogError("[SpaceInteractImageController]:[SetImage]: Can't find sourceImage");
                return;
            }

            if (interactObj == null)
            {
                Debug.LogError("[SpaceInteractImageController]:[SetImage]: Can't find interactObj");
                return;
            }

            Image image = interactObj.transform.Find("Canvas/Image").GetComponent<Image>();

            if (image == null)
            {
                Debug.LogError("[SpaceInteractImageController]:[SetImage]: Can't find image component");
                return;
            }

            image.sprite = sourceImage.sprite;

            isExecuting = true;
        }
    }
}
