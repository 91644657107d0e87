/*
 * Holds a UI stack's initial world position, its initial rotation vector and its ordered list of
 * stack objects, which start zeroed or empty.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using Callback = System.Action<VRMeeting.PDS.UI.Panel.PDSUiObjStackData>;

namespace VRMeeting.PDS.UI { namespace Panel {
	public class PDSUiObjStackData {
		public Vector3 InitWorldPos;
		public Vector3 InitWorldRot;
		public List<PDSUiStackObj> UiStack;

		public PDSUiObjStackData() {
			InitWorldPos = Vector3.zero;
			InitWorldRot = Vector3.zero;
			UiStack = new List<PDSUiStackObj>();
		}

	}
} }
