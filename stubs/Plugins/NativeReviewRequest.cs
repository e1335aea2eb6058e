// Stand-in for the NativeReviewRequest plug-in (the store's in-app review prompt): there is no store
// here, so the request shows nothing.
public static class NativeReviewRequest
{
	public static void RequestReview()
	{
	}
}
