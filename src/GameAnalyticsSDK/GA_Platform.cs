/*
 * Platform identifiers, where the sign-up set has no None value, so it holds only iOS or Android.
 */
namespace GameAnalyticsSDK
{
    public enum GAPlatform
    {
        None,
        iOS,
		Android
    }

	public enum GAPlatformSignUp
	{
		iOS,
		Android
	}
}
