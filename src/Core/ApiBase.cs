/*
 * Wraps Unity web requests for subclasses as GET, JSON-body POST, dictionary form POST, string
 * form POST, a single multipart upload and a chunked multipart upload. Each request method applies
 * caller headers through WithHeaders, awaits the send, logs the URL with either the response text
 * or the error, and turns a non-empty response into the requested type with System.Text.Json. On
 * failure it runs the caller's error callback, or the overridable ErrorCallback when none is
 * given, and returns the type's default. Both an empty success body and a failure therefore come
 * back as default. Subclasses build request URLs from apiUrl.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using Build;
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.Networking;
namespace Core
{
    /// <summary>
    /// Abstract, so it is only used through subclasses. State shared across calls is the serialized
    /// build settings, the endpoint segment and isProcessing.
    /// </summary>
    public abstract class ApiBase : BaseScriptableObject
    {
        [SerializeField] protected BuildSettings buildSettings;
        [SerializeField] protected string currentApiUrl;
        /// <summary>
        /// No method here sets this flag; ResetCalls only clears it.
        /// </summary>
        protected bool isProcessing;
        /// <summary>
        /// Joins with a single slash and no trimming, so base "base" and segment "users" give
        /// "base/users", while a base ending in "/" gives a double slash.
        /// </summary>
        protected string apiUrl => buildSettings.ApiUrl + "/" + currentApiUrl;

        /// <summary>
        /// Builds a query string, then delegates to the header overload. An existing "?" in url is
        /// not checked, so one more is appended. Names are not escaped, and a null value throws on
        /// ToString.
        /// </summary>
        protected async UniTask<TInput> Get<TInput>(string url, List<(string,object)> parameters, Dictionary<string, string> headers, Action<string> errorCallBack = null)
        {
            // Aggregate throws on an empty list, so at least one parameter is required. Values are
            // URL-escaped; ("id", 5) and ("name", "a b") give "?id=5&name=a%20b".
            url += "?" + parameters.Select(x => x.Item1 + "=" + Uri.EscapeDataString(x.Item2.ToString())).Aggregate((x,y) => x + "&" + y);
            return await Get<TInput>(url, headers, errorCallBack);
        }

        /// <summary>
        /// Passes null headers, so the call adds no extra headers and failures go to ErrorCallback.
        /// </summary>
        protected UniTask<TInput> Get<TInput>(string url, List<(string,object)> parameters) => Get<TInput>(url, parameters, null);

        /// <summary>
        /// The cast selects the header overload. A bare null would fit both the list and the
        /// dictionary overloads.
        /// </summary>
        protected UniTask<TInput> Get<TInput>(string url) => Get<TInput>(url, (Dictionary<string, string>)null);

        protected async UniTask<TInput> Get<TInput>(string url, Dictionary<string, string> headers, Action<string> errorCallBack = null)
        {
            using UnityWebRequest unityWebRequest = UnityWebRequest.Get(url);
            WithHeaders(unityWebRequest, headers);
            await unityWebRequest.SendWebRequest();

            if (unityWebRequest.result == UnityWebRequest.Result.Success)
            {
                LogInformation("Get => " + url + " - Result => " + unityWebRequest.downloadHandler.text);
                // An empty body yields default rather than being deserialized, since the
                // serializer throws on empty input. Malformed JSON still throws to the caller.
                return !string.IsNullOrEmpty(unityWebRequest.downloadHandler.text) ? JsonSerializer.Deserialize<TInput>(unityWebRequest.downloadHandler.text) : default;
            }

            // The failure is logged before the callback runs. A caller-supplied callback replaces
            // ErrorCallback rather than adding to it.
            LogInformation("Get => " + url + " - Result => " + unityWebRequest.error);
            (errorCallBack ?? new Action<string>(ErrorCallback)).Invoke(unityWebRequest.error);
            return default;
        }

        protected async UniTask<TOutput> PostBody<TInput, TOutput>(string url, TInput body, Dictionary<string, string> headers, Action<string> errorCallBack = null) where TInput : class
        {
            // Serialized with default serializer options, so only public properties are written,
            // under their declared names.
            string json = JsonSerializer.Serialize(body);
            return await PostBody<TOutput>(url, json, headers, errorCallBack);
        }

        /// <summary>
        /// Sends a prebuilt JSON string as a raw body, so callers with text already serialized can
        /// skip the generic overload.
        /// </summary>
        protected async UniTask<TOutput> PostBody<TOutput>(string url, string json, Dictionary<string, string> headers, Action<string> errorCallBack = null)
        {
            using UnityWebRequest unityWebRequest = new UnityWebRequest(url, "POST");

            // Headers are applied before the content headers below. A caller's Content-Type or
            // Accept is therefore overwritten by the fixed JSON values.
            WithHeaders(unityWebRequest, headers);

            byte[] jsonToSend = new System.Text.UTF8Encoding().GetBytes(json);
            unityWebRequest.uploadHandler = new UploadHandlerRaw(jsonToSend);
            // A fresh download buffer is attached so the response text can be read after the send.
            unityWebRequest.downloadHandler = new DownloadHandlerBuffer();
            unityWebRequest.SetRequestHeader("Content-Type", "application/json");
            unityWebRequest.SetRequestHeader("Accept", "application/json");

            await unityWebRequest.SendWebRequest();

            if (unityWebRequest.result == UnityWebRequest.Result.Success)
            {
                LogInformation("Post Body => " + url + " - Result => " + unityWebRequest.downloadHandler.text);
                return !string.IsNullOrEmpty(unityWebRequest.downloadHandler.text) ? JsonSerializer.Deserialize<TOutput>(unityWebRequest.downloadHandler.text) : default;
            }
            LogInformation("Post Body => " + url + " - Result => " + unityWebRequest.error);
            (errorCallBack ?? new Action<string>(ErrorCallback)).Invoke(unityWebRequest.error);
            return default;
        }

        protected async UniTask<TOutput> PostForm<TOutput>(string url, Dictionary<string, string> parameters, Dictionary<string, string> headers, Action<string> errorCallBack = null) where TOutput : class
        {
            using UnityWebRequest unityWebRequest = UnityWebRequest.Post(url, parameters);
            WithHeaders(unityWebRequest, headers);
            await unityWebRequest.SendWebRequest();

            if (unityWebRequest.result == UnityWebRequest.Result.Success)
            {
                LogInformation("Post Form => " + url + " - Result => " + unityWebRequest.downloadHandler.text);
                return !string.IsNullOrEmpty(unityWebRequest.downloadHandler.text) ? JsonSerializer.Deserialize<TOutput>(unityWebRequest.downloadHandler.text) : default;
            }
            LogInformation("Post Form => " + url + " - Result => " + unityWebRequest.error);
            (errorCallBack ?? new Action<string>(ErrorCallback)).Invoke(unityWebRequest.error);
            return default;
        }

        protected async UniTask<TOutput> PostData<TInput, TOutput>(string url, TInput data, Dictionary<string, string> headers, Action<string> errorCallBack = null) where TOutput : class
        {
            // The object becomes JSON text that the string overload sends through Unity's www-form
            // post, not as a JSON content type.
            string json = JsonSerializer.Serialize(data);
            return await PostData<TOutput>(url, json, headers, errorCallBack);
        }

        protected async UniTask<TOutput> PostData<TOutput>(string url, string data, Dictionary<string, string> headers, Action<string> errorCallBack = null) where TOutput : class
        {
            using UnityWebRequest unityWebRequest = UnityWebRequest.PostWwwForm(url, data);
            WithHeaders(unityWebRequest, headers);
            await unityWebRequest.SendWebRequest();

            if (unityWebRequest.result == UnityWebRequest.Result.Success)
            {
                LogInformation("Post Data => " + url + " - Result => " + unityWebRequest.downloadHandler.text);
                return !string.IsNullOrEmpty(unityWebRequest.downloadHandler.text) ? JsonSerializer.Deserialize<TOutput>(unityWebRequest.downloadHandler.text) : default;
            }
            LogInformation("Post Data => " + url + " - Result => " + unityWebRequest.error);
            (errorCallBack ?? new Action<string>(ErrorCallback)).Invoke(unityWebRequest.error);
            return default;
        }

        protected async UniTask<TOutput> Upload<TInput, TOutput>(string url, 
            string fileName,
            byte[] fileBytes, 
            TInput metadata,
            Dictionary<string, string> headers,
            Action<float> progressUpdate = null,
            Action<string> errorCallBack = null)
        {
            List<IMultipartFormSection> formData = new List<IMultipartFormSection>();

            // The multipart body has two parts: the raw file bytes under "file" and the
            // JSON-serialized metadata under "metadata".
            formData.Add(new MultipartFormFileSection("file", fileBytes, fileName, "application/octet-stream"));
            formData.Add(new MultipartFormDataSection("metadata", JsonSerializer.Serialize(metadata), "application/json"));
            
            using UnityWebRequest unityWebRequest = UnityWebRequest.Post(url, formData);
            WithHeaders(unityWebRequest, headers);
            // The operation is kept instead of awaited directly so the loop below can poll it for
            // progress.
            UnityWebRequestAsyncOperation asyncOperation = unityWebRequest.SendWebRequest();

            // Checks every 200 ms while the request runs and reports uploadProgress, from 0 to 1,
            // to the caller. A request that is already done skips the loop.
            while (!asyncOperation.isDone)
            {
                await UniTask.Delay(200);
                Debug.Log(asyncOperation.webRequest.uploadHandler.progress);
                progressUpdate?.Invoke(asyncOperation.webRequest.uploadProgress);
            }

            if (unityWebRequest.result == UnityWebRequest.Result.Success)
            {
                LogInformation("File upload => " + url + " - Result => " + unityWebRequest.downloadHandler.text);
                return !string.IsNullOrEmpty(unityWebRequest.downloadHandler.text) ? JsonSerializer.Deserialize<TOutput>(unityWebRequest.downloadHandler.text) : default;
            }

            LogInformation("File upload => " + url + " - Result => " + unityWebRequest.error);
            (errorCallBack ?? new Action<string>(ErrorCallback)).Invoke(unityWebRequest.error);
            return default;
        }

        protected async UniTask<TOutput> ChunkedUpload<TInput, TOutput>(string url, 
            string fileName,
            byte[] fileBytes,
            TInput metadata,
            Dictionary<string, string> headers,
            Action<float> progressUpdate = null,
            Action<string> errorCallBack = null)
        {
            // Chunks are 512000 bytes. A 1,200,000-byte file gives ceil(2.34) = 3 chunks: [0,
            // 512000), [512000, 1024000) and [1024000, 1200000). An empty file gives 0 chunks, so
            // no request is sent and default is returned without a callback.
            const int chunkSize = 512000;
            int totalChunks = Mathf.CeilToInt((float)fileBytes.Length / chunkSize);
            TOutput result = default;
            
            for (int chunkIndex = 0; chunkIndex < totalChunks; chunkIndex++)
            {
                // The range copies bytes into a new array. Min caps the end at the file length, so
                // only the last chunk can be shorter.
                byte[] chunkData = fileBytes[(chunkIndex * chunkSize)..Mathf.Min((chunkIndex + 1) * chunkSize, fileBytes.Length)];
                
                List<IMultipartFormSection> formData = new List<IMultipartFormSection>();
                formData.Add(new MultipartFormFileSection("file", chunkData, fileName, "application/octet-stream"));
                // Every chunk request repeats the metadata along with the total file size, its own
                // index and the chunk count, so each request stands alone.
                formData.Add(new MultipartFormDataSection("metadata", JsonSerializer.Serialize(metadata), "application/json"));
                
                formData.Add(new MultipartFormDataSection("fileSize", fileBytes.Length.ToString()));
                formData.Add(new MultipartFormDataSection("chunkIndex", chunkIndex.ToString()));
                formData.Add(new MultipartFormDataSection("totalChunks", totalChunks.ToString()));
                
                using UnityWebRequest unityWebRequest = UnityWebRequest.Post(url, formData);
                WithHeaders(unityWebRequest, headers);
                await unityWebRequest.SendWebRequest();
                
                // Progress counts the chunk just sent, before any check of the result; for 3 chunks
                // the reports are 0.33, 0.67 and 1.
                float progress = (float)(chunkIndex + 1) / totalChunks;
                progressUpdate?.Invoke(progress);

                if(unityWebRequest.result == UnityWebRequest.Result.Success)
                {
                    // Bodies of intermediate chunks are not read. Only the final chunk's response
                    // is deserialized into result.
                    if (chunkIndex + 1 == totalChunks)
                    {
                        LogInformation("File upload => " + url + " - Result => " + unityWebRequest.downloadHandler.text);
                        result = !string.IsNullOrEmpty(unityWebRequest.downloadHandler.text) ? JsonSerializer.Deserialize<TOutput>(unityWebRequest.downloadHandler.text) : default;
                        break;
                    }
                }
                else
                {
                    LogInformation("File upload => " + url + " - Result => " + unityWebRequest.error);
                    (errorCallBack ?? new Action<string>(ErrorCallback)).Invoke(unityWebRequest.error);
                    // Stops at the first failed chunk. Later chunks are not sent, and result stays
                    // default.
                    break;
                }
            }
            
            return result;
        }

        /// <summary>
        /// Overridable, so a subclass can change how headers are applied to every request kind.
        /// Null headers leave the request unchanged.
        /// </summary>
        protected virtual void WithHeaders(UnityWebRequest unityWebRequest, Dictionary<string, string> headers)
        {
            if(headers == null) return;

            foreach (KeyValuePair<string, string> header in headers)
            {
                unityWebRequest.SetRequestHeader(header.Key, header.Value);
            }
        }

        /// <summary>
        /// Runs for any failed request whose caller passed no callback, and logs the error text
        /// through LogError.
        /// </summary>
        protected virtual void ErrorCallback(string error)
        {
            LogError(error);
        }
        
        /// <summary>
        /// Clears isProcessing without touching any request in flight.
        /// </summary>
        protected void ResetCalls() => isProcessing = false;
    }
}
