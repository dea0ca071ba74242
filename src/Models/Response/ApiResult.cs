/*
 * Wraps any response value under a single Result property.
 */
namespace Com.Brimedor.Models.Response;

public class ApiResult<T>
{
    public T Result { get; set; }

    public ApiResult(T result)
    {
        Result = result;
    }
}
