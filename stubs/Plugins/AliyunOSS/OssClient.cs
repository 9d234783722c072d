// A small replacement of the Aliyun OSS SDK (Aliyun.OSS), not its code: only the members that the
// program calls. PutObject keeps the object in a local folder, Application.persistentDataPath +
// "/oss/<bucket>/<key>", and answers with its ETag: the MD5 of the content in upper case hex, as OSS
// gives it for a simple upload. No network.
using System;
using System.IO;
using System.Security.Cryptography;
using UnityEngine;

namespace Aliyun.OSS
{
    public class OssClient
    {
        /// <summary>The endpoint and keys are not used: objects stay on this machine.</summary>
        public OssClient(string endpoint, string accessKeyId, string accessKeySecret) { }

        public PutObjectResult PutObject(string bucketName, string key, Stream content, ObjectMetadata metadata)
        {
            if (string.IsNullOrEmpty(bucketName) || string.IsNullOrEmpty(key)) throw new ArgumentException("bucket and key are needed");
            foreach (var part in (bucketName + "/" + key).Split('/'))
                if (part == "" || part == "." || part == "..") throw new ArgumentException("invalid object key: " + key);
            var data = new MemoryStream();
            content.CopyTo(data);
            var path = Path.Combine(Application.persistentDataPath, "oss", bucketName, key);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllBytes(path, data.ToArray());
            return new PutObjectResult { ETag = Convert.ToHexString(MD5.HashData(data.ToArray())) };
        }
    }

    public class ObjectMetadata { }

    public class PutObjectResult
    {
        public string ETag { get; internal set; }
    }
}
