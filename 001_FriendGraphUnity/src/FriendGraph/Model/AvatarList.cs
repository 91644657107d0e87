using System;
using System.Collections.Generic;
using UnityEngine;

namespace FriendGraph.Model
{
	/// <summary>A data structure to map the hatching avatar.</summary>
	///
	[Serializable]
	public class AvatarList
	{
		/// <summary>
		/// Initializers give a new instance an empty Avatars list and empty strings, never null.
		/// </summary>
		public Data data = new Data();

		public string error = "";

		public string version = "";

		[Serializable]
		public class Data
		{
			/// <summary>
			/// The capitalised name is serialized as written.
			/// </summary>
			public List<Avatar> Avatars = new List<Avatar>();
		}

		/// <summary>Container that represent a default avatar.</summary>
		///
		[Serializable]
		public class Avatar
		{
			/// <summary>URL to this avatar's base64 encoded thumbnail.</summary>
			/// <remarks>Not provided by server if there is none.</remarks>
			public string HeadIconDataUrl = "";

			/// <summary>URL to this avatar's base64 encoded snapshot thumbnail.</summary>
			/// <remarks>Not provided by server if there is none.</remarks>
			public string SnapshotDataUrl = "";

			public string TellemexId = "";
		}
	}
}
