/*
 * Success reply body whose payload type is chosen by the JsonSuccess extensions.
 */
namespace Kit.Helpers
{
    public class JsonResultSuccess<T>
    {
        public T SuccessMessage { get; set; }
    }
}
