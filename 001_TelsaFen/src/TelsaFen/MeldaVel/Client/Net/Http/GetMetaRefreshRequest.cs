/*
 * A bare GET request for the meta refresh path that overrides nothing.
 */
namespace TelsaFen.MeldaVel.Client.Net.Http
{
	[Path("/v1/utils/meta/refresh")]
	public class GetMetaRefreshRequest : GetHttpRequest
	{
	}
}
