/*
 * Serializable wrapper holding PostInfo records in an initially empty list.
 */
namespace DSClientData
{
	[System.Serializable]
	public class PostInfoList
	{
		public System.Collections.Generic.List<PostInfo> postInfoList;

		public PostInfoList()
		{
			this.postInfoList = new System.Collections.Generic.List<PostInfo>();
		}
	}
}
