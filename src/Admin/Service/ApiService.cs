/*
 * Implements IApiService as thin JSON wrappers over the injected HttpClient, whose base address
 * Program.cs sets, so relative urls resolve against ApiUrl.
 */
using Admin.Service.IService;
using System.Net.Http.Json;

namespace Admin.Service
{
    public class ApiService : IApiService
    {
        private readonly HttpClient _httpClient;

        public ApiService(HttpClient httpClient)
        {
            _httpClient = httpClient;
        }

        public async Task<T> GetAsync<T>(string url)
        {
            // A non-success status throws from GetFromJsonAsync, and the null-forgiving operator
            // hides a null JSON body.
            return (await _httpClient.GetFromJsonAsync<T>(url))!;
        }

        public async Task<TResponse?> PostAsync<TRequest, TResponse>(string url, TRequest body)
        {
            var response = await _httpClient.PostAsJsonAsync(url, body);
            // Unlike GetAsync, a failed status returns default (null for reference types) instead
            // of throwing.
            if (!response.IsSuccessStatusCode) return default;
            return await response.Content.ReadFromJsonAsync<TResponse>();
        }

        public async Task<bool> PutAsync<T>(string url, T body)
        {
            var response = await _httpClient.PutAsJsonAsync(url, body);
            // Only the status is reported; any response body is ignored.
            return response.IsSuccessStatusCode;
        }
    }
}
