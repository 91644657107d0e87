using UnityEngine;
using CommonComponent;
using System;

namespace ModelInteraction
{
    public class GeneralObjectInteractionAlgorithmModel : IStateManager
    {
        private GeneralIdleHandler idleHandler;
        private GeneralMoveHandler moveHandler;
        private GeneralRotateHandler rotateHandler;
        private GeneralScaleHandler scaleHandler;
        private GameObject interactionGameObject;
        private GeneralInteractionMode interactionMode;
        private GeneralInteractionAxis interactionAxis = GeneralInteractionAxis.Y;
        private bool isOriginalModel;
        private float scaleFactor;
        private Action<GameObject> onStartInteractionCallback;
        private Action<GameObject> onStopInteractionCallback;

        public System.Action<GameObject> OnStartInteractionCallback { set => onStartInteractionCallback = value; }
        public System.Action<GameObject> OnStopInteractionCallback { set => onStopInteractionCallback = value; }

        public override void InitStates()
        {
            idleHandler = this.gameObject.AddComponent<GeneralIdleHandler>();
            moveHandler = this.gameObject.AddComponent<GeneralMoveHandler>();
            moveHandler.OnButtonReleaseCallback = OnButtonRelease;
            moveHandler.OnInteractionObjectNullCallback = OnInteractionObjectNull;
            moveHandler.OnStartInteractionCallback = OnInteractionStart;
            moveHandler.OnStopInteractionCallback = OnInteractionStop;
            rotateHandler = this.gameObject.AddComponent<GeneralRotateHandler>();
            rotateHandler.OnButtonReleaseCallback = OnButtonRelease;
            rotateHandler.OnInteractionObjectNullCallback = OnInteractionObjectNull;
            rotateHandler.OnStartInteractionCallback = OnInteractionStart;
            rotateHandler.OnStopInteractionCallback = OnInteractionStop;
            scaleHandler = this.gameObject.AddComponent<GeneralScaleHandler>();
            scaleHandler.OnButtonReleaseCallback = OnButtonRelease;
            scaleHandler.OnInteractionObjectNullCallback = OnInteractionObjectNull;
            scaleHandler.OnStartInteractionCallback = OnInteractionStart;
            scaleHandler.OnStopInteractionCallback = OnInteractionStop;

            states = new IState[4];
            states[0] = idleHandler;
            states[1] = moveHandler;
            states[2] = rotateHandler;
            states[3] = scaleHandler;
        }

        private void Start()
        {
            InitStates();
            SetState(0);
        }

        private void OnDestroy()
        {
            curState = null;
            for (int i = 0; i < states.Length; ++i)
            {
                Destroy(states[i]);
                states[i] = null;
            }
        }

        public void SetMode(GeneralInteractionMode mode)
        {
            interactionMode = mode;
        }

        public void SetInteractionAxis(GeneralInteractionAxis interactionAxis)
        {
            this.interactionAxis = interactionAxis;
        }

        public void SetInteractionGameObject(GameObject gameObj, bool isOriginalModel, float scaleFactor)
        {
            this.interactionGameObject = gameObj;
            this.isOriginalModel = isOriginalModel;
            this.scaleFactor = scaleFactor;
        }

        public void StartInteraction(Hand hand, InputInfo info)
        {
            if (interactionGameObject == null)
            {
                Debug.LogError("[ModelInteractionGeneral::StartInteraction] interaction game object is null, abort...");
                return;
            }
            switch (interactionMode)
            {
                case GeneralInteractionMode.Move:
                    StartMoveInteraction(hand, info);
                    break;
                case GeneralInteractionMode.Rotate:
                    StartRotateInteraction(hand, info);
                    break;
                case GeneralInteractionMode.Scale:
                    StartScaleInteraction(hand, info);
                    break;
                default:
                    break;
            }
        }

        private void StartMoveInteraction(Hand hand, InputInfo info)
        {
            moveHandler.ReferenceButton = ButtonId.TRIGGER;
            moveHandler.ReferenceController = GetControlOfHand(hand, info).controlManager;
            moveHandler.ReferenceHand = hand;
            moveHandler.InteractionAxis = interactionAxis;
            moveHandler.IsOriginalModel = isOriginalModel;
            moveHandler.ScaleFactor = scaleFactor;
            moveHandler.InteractionGameObject = interactionGameObject;
            SetState(1);
        }
        private void StartRotateInteraction(Hand hand, InputInfo info)
        {
            rotateHandler.ReferenceButton = ButtonId.TRIGGER;
            rotateHandler.ReferenceController = GetControlOfHand(hand, info).controlManager;
            rotateHandler.ReferenceHand = hand;
            rotateHandler.InteractionAxis = interactionAxis;
            rotateHandler.IsOriginalModel = isOriginalModel;
            rotateHandler.ScaleFactor = scaleFactor;
            rotateHandler.InteractionGameObject = interactionGameObject;
            SetState(2);
        }

        private void StartScaleInteraction(Hand hand, InputInfo info)
        {
            scaleHandler.ReferenceButton = ButtonId.TRIGGER;
            scaleHandler.ReferenceController = GetControlOfHand(hand, info).controlManager;
            scaleHandler.ReferenceHand = hand;
            scaleHandler.InteractionAxis = interactionAxis;
            scaleHandler.IsOriginalModel = isOriginalModel;
            scaleHandler.ScaleFactor = scaleFactor;
            scaleHandler.InteractionGameObject = interactionGameObject;
            SetState(3);
        }

        private void OnButtonRelease()
        {
            SetState(0);
        }

        private void OnInteractionStart(GameObject obj)
        {
            if (onStartInteractionCallback != null)
            {
                onStartInteractionCallback(obj);
            }
        }

        private void OnInteractionStop(GameObject obj)
        {
            if (onStopInteractionCallback != null)
            {
                onStopInteractionCallback(obj);
            }
        }

        private void OnInteractionObjectNull()
        {
            Debug.Log("GeneralObjectInteractionAlgorithmModel::OnInteractionObjectNull");
            SetState(0);
        }

        private ControllerInfo GetControlOfHand(Hand hand, InputInfo info)
        {
            if (hand == Hand.LEFT)
            {
                return info.LeftControl;
            }
            return info.RightControl;
        }
    }
}
