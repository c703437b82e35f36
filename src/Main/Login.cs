/*
 * Runs a browser sign-in. A button click shows a spinner, opens a local HTTP listener, sends the
 * user to the web login page and waits for one redirect request. It answers that request with a
 * small JSON status, stores any token it carried, then hides the login screen and asks the scene
 * manager to start the city. Only the first request is handled per click.
 */
using System.Net;
using System.Text;
using System.Text.Json;
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.Web;

namespace Main
{
    public class Login : MonoBehaviour
    {
        [SerializeField]
        private Button login;

        [SerializeField]
        private SpinnerManager spinner;

        [SerializeField]
        private GameSceneManager gameSceneManager;
        
        [SerializeField]
        private Api.BelvevikToken belvevikToken;

        private void Start()
        {
            // Forget starts the async flow without awaiting it from the click handler.
            login.onClick.AddListener(() => StartListening().Forget());
        }

        private async UniTaskVoid StartListening()
        {
            spinner.Open();

            // Listener must be started before the browser opens, or a quick redirect could arrive
            // with nothing to receive it. It is closed when this method ends, even by an exception.
            using var listener = new HttpListener();
            listener.Prefixes.Add("http://localhost:54345/");
            listener.Start();

            Application.OpenURL("https://studio.example/shop/#/citylogin");

            // Waits with no timeout, so the spinner stays open until a request arrives.
            var context = await listener.GetContextAsync();
            var query = context.Request.Url.Query;
            // Any query parameter other than token is ignored.
            var parameters = HttpUtility.ParseQueryString(query);
            // The reply starts as the failure body and status and is switched to success below.
            string responseString = JsonSerializer.Serialize(new
            {
                Status = 400,
                Message = "failed"
            });

            var status = 400;
            var token = "";
            
            // Without a token, or with an empty one, the reply is a 400 and the game does not start.
            if (!string.IsNullOrEmpty(parameters.Get("token")))
            {
                token = parameters.Get("token");
                responseString = JsonSerializer.Serialize(new
                {
                    Status = 200,
                    Message = "success"
                });
                status = 200;
            }

            var buffer = Encoding.UTF8.GetBytes(responseString);
            context.Response.ContentLength64 = buffer.Length;
            // These CORS headers let the login page's script read the JSON reply from the local
            // listener.
            context.Response.AddHeader("Access-Control-Allow-Origin", "https://studio.example");
            context.Response.AddHeader("Access-Control-Allow-Methods", "GET");
            context.Response.AddHeader("Access-Control-Allow-Headers", "*");
            context.Response.ContentType = "application/json";
            context.Response.ContentEncoding = Encoding.UTF8;
            // Status and headers must be set before the output stream is written.
            context.Response.StatusCode = status;

            using (var output = context.Response.OutputStream)
            {
                await output.WriteAsync(buffer, 0, buffer.Length);
                await output.FlushAsync();
            }

            listener.Stop();

            spinner.Close();

            // Only a sign-in with a token hides the login screen; otherwise it stays for another attempt.
            if (!string.IsNullOrEmpty(token))
            {
                gameObject.SetActive(false);
                belvevikToken.SetToken(token);
                // The returned task, or null, is not awaited here.
                gameSceneManager.StartCity();
            }
        }

        private void OnEnable()
        {
        }

        /// <summary>
        /// Takes the text after the first question mark. Only the exact values scene1 and scene2
        /// load a scene, as a single load that replaces the open scenes; any other value is
        /// ignored.
        /// </summary>
        private void onDeepLinkActivated(string url)
        {
            Debug.Log(url);
            string sceneName = url.Split('?')[1];
            switch (sceneName)
            {
                case "scene1":
                case "scene2":
                    SceneManager.LoadScene(sceneName);
                    break;
            }
        }
    }
}
