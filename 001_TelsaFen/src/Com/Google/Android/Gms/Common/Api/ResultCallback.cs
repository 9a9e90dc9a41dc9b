/*
 * A generic callback whose onResult receives a result restricted to Result implementations.
 */
namespace Com.Google.Android.Gms.Common.Api
{
	// https://developer.android.com/reference/com/google/android/gms/common/api/ResultCallback.html
	public interface ResultCallback<R> where R : Result
	{
		void onResult (R arg_Result_1);
	}
}
