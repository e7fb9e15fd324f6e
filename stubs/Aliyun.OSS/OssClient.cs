// Stand-in for the Aliyun.OSS storage client (no registry serves it): objects are files in a local folder,
// <ALIYUN_OSS_LOCAL_ROOT>/<bucket>/<key>, the folder named by the environment variable ALIYUN_OSS_LOCAL_ROOT.
// Nothing goes over the network; without the setting every request fails as an unreachable service would.
using System;
using System.IO;

namespace Aliyun.OSS
{
    public class OssClient
    {
        public const string LocalRootVariable = "ALIYUN_OSS_LOCAL_ROOT";

        private readonly string root;

        public OssClient(string endpoint, string accessKeyId, string accessKeySecret)
        {
            root = Environment.GetEnvironmentVariable(LocalRootVariable);
        }

        public OssObject GetObject(string bucketName, string key)
        {
            if (string.IsNullOrWhiteSpace(root))
            {
                throw new InvalidOperationException($"Object storage unavailable: {LocalRootVariable} is not set.");
            }
            string path = Path.Combine(root, bucketName, key.TrimStart('/', '\\'));
            var stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read);
            return new OssObject(stream);
        }
    }

    public class OssObject : IDisposable
    {
        internal OssObject(Stream content)
        {
            Content = content;
        }

        public Stream Content { get; }

        public long ContentLength => Content.Length;

        public void Dispose() => Content.Dispose();
    }
}
