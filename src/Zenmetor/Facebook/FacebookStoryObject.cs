/*
 * Plain data for a shareable story: a typed object with title, description, link and image, plus a
 * caption, an action type and optional image bytes to upload.
 */
namespace Zenmetor.Facebook
{
	public class StoryImage
	{
		public string url;
		public bool userGenerated;
	}

	public class StoryObject
	{
		public string type;
		public string title;
		public string description;
		public string url;
		public StoryImage image;

		public StoryObject Clone()
		{
			return (StoryObject)MemberwiseClone();
		}
	}

	public class Story
	{
		public StoryType type;
		public string caption;
		public string actionType;
		public StoryObject obj;
		public byte[] imageToUpload;
		public bool explicitShare = true;

		public Story Clone()
		{
			Story clone = (Story)MemberwiseClone();
			// Only obj is copied one level deeper. Its StoryImage and the imageToUpload array stay
			// shared with the original, and a null obj makes this throw.
			clone.obj = clone.obj.Clone();
			return clone;
		}
	}
}
