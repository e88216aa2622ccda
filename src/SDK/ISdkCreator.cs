/*
 * Acts as a factory that creates ISdk instances and carries a text description.
 */
namespace SDK
{
	public interface ISdkCreator
	{
		string Description { get; }
		ISdk Create();
	}
}
