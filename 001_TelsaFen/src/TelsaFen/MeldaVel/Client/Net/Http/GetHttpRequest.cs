/*
 * Base for GET requests; it only fixes Method to GET and sends no body.
 */
namespace TelsaFen.MeldaVel.Client.Net.Http
{
    public class GetHttpRequest : BaseHttpRequest
    {
        protected override string Method
        {
            get { return Methods.Get; }
        }
    }
}
