/*
 * Kinds of shareable story; Default is 0.
 */
namespace Zenmetor.Facebook;

public enum StoryType
{
	Default,
	Photo,
	FeedPost
}
