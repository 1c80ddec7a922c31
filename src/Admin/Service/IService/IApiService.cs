/*
 * Contract for the JSON HTTP helpers; Program.cs binds it to ApiService through a typed
 * HttpClient.
 */
namespace Admin.Service.IService
{
    public interface IApiService
    {
        Task<T> GetAsync<T>(string url);
        Task<TResponse?> PostAsync<TRequest, TResponse>(string url, TRequest body);
        Task<bool> PutAsync<T>(string url, T body);
    }
}
