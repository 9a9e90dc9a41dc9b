using Thrift.Protocol;

namespace TelsaFen.MeldaVel.Client.Net.Http
{
    /// <summary>
    /// Names on the request class the same reply type as its [Emits], so Execute can infer it.
    /// </summary>
    public interface IEmits<T> where T : TBase, new()
    {
    }
}
