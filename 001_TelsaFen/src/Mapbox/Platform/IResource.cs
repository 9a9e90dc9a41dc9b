/*
 * Contract for any resource that can produce its request URL as a string.
 */
namespace Mapbox.Platform
{
    public interface IResource
    {
        string GetUrl();
    }
}
