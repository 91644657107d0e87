using UnityEngine;
using CommonComponent;
using System;

namespace ModelInteraction
{
    public abstract class ModelInteractionBase : IState
    {
        protected GameObject currentInteractionObject;
        protected GameObject interactionGameObject;
        protected bool isOriginalModel;
        protected float scaleFactor;
        protected Action onInteractionObjectNullCallback;
        protected Action<GameObject> onStartInteractionCallback;
        protected Action<GameObject> onStopInteractionCallback;

        public Action OnInteractionObjectNullCallback { get => onInteractionObjectNullCallback; set => onInteractionObjectNullCallback = value; }
        public Action<GameObject> OnStartInteractionCallback { get => onStartInteractionCallback; set => onStartInteractionCallback = value; }
        public Action<GameObject> OnStopInteractionCallback { get => onStopInteractionCallback; set => onStopInteractionCallback = value; }
        public GameObject InteractionGameObject { get => interactionGameObject; set => interactionGameObject = value; }
        public bool IsOriginalModel { get => isOriginalModel; set => isOriginalModel = value; }
        public float ScaleFactor { get => scaleFactor; set => scaleFactor = value; }
    }
}
