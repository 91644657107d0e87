/*
 * Spawns a list of prefabs one per frame, then announces that the room has finished loading. Awake
 * starts LoadGosCoroutine. After all instances exist it raises AltatroSceneLoadCompleteEvent, the
 * event the portal effect waits on, and destroys its own object half a second later.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using VRMeeting.Altatro.Events;

namespace VRMeeting.Altatro
{
    public class AltatroSmoothObjLoader : MonoBehaviour
    {
        #region Editor variables
        [SerializeField] private GameObject[] loadGos;
        #endregion Editor variables

        #region Internal variables
        private Coroutine loadGoCoutine;
        #endregion Internal variables

        #region Unity methods
        private void Awake()
        {
            if(null != loadGoCoutine)
            {
                StopCoroutine(loadGoCoutine);
                loadGoCoutine = null;
            }
            loadGoCoutine = StartCoroutine(LoadGosCoroutine());
        }

        #endregion Unity methods

        #region Coroutine
        private IEnumerator LoadGosCoroutine()
        {
            // The first frame is skipped so the spawning starts after the current frame finishes.
            yield return null;
            for (int i = 0; i < loadGos.Length; i++)
            {
                if (null != loadGos[i])
                {
                    Debug.Log("[AltatroSmoothObjLoader][LoadGosCoroutine] loadGos i : " + i + ", name : " + loadGos[i].name);
                    GameObject.Instantiate(loadGos[i]);
                    // Yields only after a real spawn, so null slots cost no frame; five prefabs
                    // with one null take four frames.
                    yield return null;
                }
            }
            // Raised only after every non-null entry has been instantiated.
            CommonComponent.EventBus.TriggerEvent(new AltatroSceneLoadCompleteEvent());
            Destroy(gameObject, 0.5f);
        }


        #endregion Coroutine

    }
}
