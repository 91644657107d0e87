/*
 * Static entry point that forwards JSON text to JSONNode.Parse.
 */
namespace VRAvatar.SimpleJSON
{
	public static class JSON  
	{
		public static JSONNode Parse(string aJSON)
		{
			return JSONNode.Parse(aJSON);
		}
	}
}
