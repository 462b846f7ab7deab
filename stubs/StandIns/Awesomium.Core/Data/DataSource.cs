// Stand-in for Awesomium.NET 1.7 (Awesomium.Core.Data.DataSource, DataSourceRequest,
// DataSourceResponse): a source that answers a session's requests for URLs on its host.
using System;
using System.Runtime.InteropServices;

namespace Awesomium.Core.Data
{
    public abstract class DataSource
    {
        protected abstract void OnRequest(DataSourceRequest request);

        /// <summary>Copies the response's bytes at once, so the caller may free its buffer on return.</summary>
        protected void SendResponse(DataSourceRequest request, DataSourceResponse response)
        {
            byte[] data = new byte[response.Size];
            if (data.Length > 0)
            {
                Marshal.Copy(response.Buffer, data, 0, data.Length);
            }
            request.ResponseData = data;
            request.ResponseMimeType = response.MimeType;
        }

        internal void Answer(DataSourceRequest request)
        {
            this.OnRequest(request);
        }
    }

    public class DataSourceRequest
    {
        internal DataSourceRequest(string path)
        {
            this.Path = path;
        }

        /// <summary>The requested path after the host, without a leading slash.</summary>
        public string Path { get; private set; }

        internal byte[] ResponseData { get; set; }

        internal string ResponseMimeType { get; set; }
    }

    public struct DataSourceResponse
    {
        public IntPtr Buffer { get; set; }

        public uint Size { get; set; }

        public string MimeType { get; set; }
    }
}
