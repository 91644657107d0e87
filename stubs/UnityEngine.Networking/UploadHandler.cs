// Stand-in for Unity's upload handlers, certificate handler, form sections and the texture / asset bundle request factories.
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine.Networking
{
    public class UploadHandler : IDisposable
    {
        protected byte[] m_Data;

        public byte[] data => m_Data;
        public string contentType { get; set; }
        public float progress => 1f;

        public virtual void Dispose() { }
    }

    public sealed class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data)
        {
            m_Data = data;
        }
    }

    public sealed class UploadHandlerFile : UploadHandler
    {
        public UploadHandlerFile(string filePath)
        {
            m_Data = System.IO.File.ReadAllBytes(filePath);
        }
    }

    // Kept for callers that subclass it; server certificates are checked by the platform.
    public class CertificateHandler : IDisposable
    {
        protected virtual bool ValidateCertificate(byte[] certificateData) => false;
        internal bool ValidateCertificateNative(byte[] certificateData) => ValidateCertificate(certificateData);
        public void Dispose() { }
    }

    public interface IMultipartFormSection
    {
        string sectionName { get; }
        byte[] sectionData { get; }
        string fileName { get; }
        string contentType { get; }
    }

    public class MultipartFormDataSection : IMultipartFormSection
    {
        readonly string name;
        readonly byte[] data;
        readonly string content;

        public MultipartFormDataSection(string name, byte[] data, string contentType) { this.name = name; this.data = data; this.content = contentType; }
        public MultipartFormDataSection(string name, byte[] data) : this(name, data, null) { }
        public MultipartFormDataSection(byte[] data) : this(null, data) { }
        public MultipartFormDataSection(string name, string data, Encoding encoding, string contentType)
            : this(name, (encoding ?? Encoding.UTF8).GetBytes(data), (contentType ?? "text/plain") + "; charset=" + (encoding ?? Encoding.UTF8).WebName) { }
        public MultipartFormDataSection(string name, string data, string contentType) : this(name, data, Encoding.UTF8, contentType) { }
        public MultipartFormDataSection(string name, string data) : this(name, data, "text/plain") { }
        public MultipartFormDataSection(string data) : this(null, data) { }

        public string sectionName => name;
        public byte[] sectionData => data;
        public string fileName => null;
        public string contentType => content;
    }

    public class MultipartFormFileSection : IMultipartFormSection
    {
        readonly string name;
        readonly byte[] data;
        readonly string file;
        readonly string content;

        public MultipartFormFileSection(string name, byte[] data, string fileName, string contentType)
        {
            this.name = string.IsNullOrEmpty(name) ? "file" : name;
            this.data = data;
            this.file = string.IsNullOrEmpty(fileName) ? "file.dat" : fileName;
            this.content = string.IsNullOrEmpty(contentType) ? "application/octet-stream" : contentType;
        }
        public MultipartFormFileSection(byte[] data) : this(null, data, null, null) { }
        public MultipartFormFileSection(string fileName, byte[] data) : this(null, data, fileName, null) { }
        public MultipartFormFileSection(string name, string data, Encoding dataEncoding, string fileName)
            : this(name, (dataEncoding ?? Encoding.UTF8).GetBytes(data), fileName, "text/plain; charset=" + (dataEncoding ?? Encoding.UTF8).WebName) { }
        public MultipartFormFileSection(string data, Encoding dataEncoding, string fileName) : this(null, data, dataEncoding, fileName) { }
        public MultipartFormFileSection(string data, string fileName) : this(data, null, fileName) { }

        public string sectionName => name;
        public byte[] sectionData => data;
        public string fileName => file;
        public string contentType => content;
    }

    public static class UnityWebRequestTexture
    {
        public static UnityWebRequest GetTexture(string uri) => GetTexture(uri, false);
        public static UnityWebRequest GetTexture(Uri uri) => GetTexture(uri.AbsoluteUri, false);
        public static UnityWebRequest GetTexture(Uri uri, bool nonReadable) => GetTexture(uri.AbsoluteUri, nonReadable);
        public static UnityWebRequest GetTexture(string uri, bool nonReadable)
            => new UnityWebRequest(uri, UnityWebRequest.kHttpVerbGET, new DownloadHandlerTexture(!nonReadable), null);
    }

    public static class UnityWebRequestAssetBundle
    {
        public static UnityWebRequest GetAssetBundle(string uri) => GetAssetBundle(uri, 0u);
        public static UnityWebRequest GetAssetBundle(string uri, uint crc)
            => new UnityWebRequest(uri, UnityWebRequest.kHttpVerbGET, new DownloadHandlerAssetBundle(uri, crc), null);
        public static UnityWebRequest GetAssetBundle(string uri, uint version, uint crc)
            => new UnityWebRequest(uri, UnityWebRequest.kHttpVerbGET, new DownloadHandlerAssetBundle(uri, version, crc), null);
        public static UnityWebRequest GetAssetBundle(string uri, Hash128 hash, uint crc = 0)
            => new UnityWebRequest(uri, UnityWebRequest.kHttpVerbGET, new DownloadHandlerAssetBundle(uri, hash, crc), null);
        public static UnityWebRequest GetAssetBundle(Uri uri, uint crc = 0) => GetAssetBundle(uri.AbsoluteUri, crc);
        public static UnityWebRequest GetAssetBundle(Uri uri, Hash128 hash, uint crc = 0) => GetAssetBundle(uri.AbsoluteUri, hash, crc);
    }
}
