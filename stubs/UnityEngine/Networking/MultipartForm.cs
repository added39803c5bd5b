// Stand-in for the Unity engine: UnityEngine.Networking multipart form sections.
namespace UnityEngine.Networking
{
    /// <summary>One part of a multipart form.</summary>
    public interface IMultipartFormSection
    {
        string sectionName { get; }
        byte[] sectionData { get; }
        string fileName { get; }
        string contentType { get; }
    }

    /// <summary>A named data field.</summary>
    public class MultipartFormDataSection : IMultipartFormSection
    {
        public MultipartFormDataSection(string name, byte[] data)
        {
            sectionName = name;
            sectionData = data;
        }

        public string sectionName { get; private set; }
        public byte[] sectionData { get; private set; }
        public string fileName { get { return null; } }
        public string contentType { get { return "application/octet-stream"; } }
    }

    /// <summary>A named file field.</summary>
    public class MultipartFormFileSection : IMultipartFormSection
    {
        /// <summary>
        /// Null or empty data is kept here, where Unity throws an ArgumentException; a null or
        /// empty fileName is also kept, where Unity uses file.dat.
        /// </summary>
        public MultipartFormFileSection(string name, byte[] data, string fileName, string contentType)
        {
            sectionName = name;
            sectionData = data;
            this.fileName = fileName;
            this.contentType = string.IsNullOrEmpty(contentType) ? "application/octet-stream" : contentType;
        }

        public string sectionName { get; private set; }
        public byte[] sectionData { get; private set; }
        public string fileName { get; private set; }
        public string contentType { get; private set; }
    }
}
