/*
 * Forwards pointer-enter and pointer-exit events that the EventSystem sends to this UI object into
 * two UnityEvents, so hover reactions are wired in the Inspector.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Events;

public class NonVRButtonMouseHover : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler {

	public UnityEvent EnterAction;
	public UnityEvent ExitAction;

	public void OnPointerEnter(PointerEventData eventData)
	{
		EnterAction.Invoke ();
	}
	public void OnPointerExit(PointerEventData eventData)
	{
		ExitAction.Invoke ();
	}
}
