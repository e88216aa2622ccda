/*
 * Reports whether the wishlist button should be used.
 */
namespace SDK
{
	public interface IWishlist
	{
		bool UseWishListButton();
	}
}
