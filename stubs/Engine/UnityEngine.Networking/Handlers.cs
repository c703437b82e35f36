// Stand-in for UnityEngine.Networking's upload and download handlers: the request body with its
// sending progress, and the response body as bytes and text.
using System.Text;

namespace UnityEngine.Networking
{
    public abstract class UploadHandler
    {
        internal byte[] data;

        public string contentType { get; set; }
        public float progress { get; internal set; }
    }

    public sealed class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data)
        {
            this.data = data ?? new byte[0];
        }
    }

    public abstract class DownloadHandler
    {
        public byte[] data { get; private set; }
        public string text => data == null ? null : Encoding.UTF8.GetString(data);

        internal void Receive(byte[] body) => data = body;
    }

    public sealed class DownloadHandlerBuffer : DownloadHandler
    {
    }
}
