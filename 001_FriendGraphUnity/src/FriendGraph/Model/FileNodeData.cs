using System;

namespace FriendGraph.Model
{
	/// <summary>Describes a single file node.</summary>
	///
	[Serializable]
	public class FileNodeData
	{
		/// <summary>
		/// Public fields, serialized by Unity without needing SerializeField.
		/// </summary>
		public string name;
		public string type;
		public string fileKey;
	}
}
