/*
 * Editor test harness with two context-menu actions: one captures a single object's thumbnail
 * through the event bus, the other fetches every stored thumbnail into a list.
 */
using System.Collections.Generic;
using UnityEngine;
using CommonComponent;
using VRMeeting;
using VRMeeting.Events.ObjectThumbnail;

namespace VRMeeting.ObjectThumbnail {
	public class TestSingleObjectCapture : MonoBehaviour {
		
		public GameObject obj;
		public Texture2D thumbnail;
		public List<Texture2D> pics = new List<Texture2D>();

		[ContextMenu("Shot")]
		public void Shot()
		{
			var capture = obj.GetComponent<IThumbnailCapturable>();
			// Objects without an IThumbnailCapturable component are skipped.
			if(capture == null) return;

			var e = new GenerateObjectThumbnailsEvent(new List<IThumbnailCapturable>() { capture }, null);
			EventBus.TriggerEvent(e);
			// This holds the new texture only if the event was handled before TriggerEvent
			// returned.
			thumbnail = capture.Thumbnail;
		}

		[ContextMenu("FetchThumbnails")]
		public void FetchThumbnails()
		{
			var e = new FetchObjectThumbnailsEvent(_ => true, textures => pics = textures);
			EventBus.TriggerEvent(e);
		}
	}
}
