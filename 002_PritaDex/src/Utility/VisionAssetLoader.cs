using System;
using System.Collections;
using System.IO;
using System.Threading;

namespace PritaDex.Utility
{
    /// <summary>
    /// Loads an asset file and hands back its bytes, decrypted where they are encrypted. Yield it
    /// from a coroutine (it runs as a nested coroutine) and read bytes once it has finished.
    /// Stand-in note: no decoder is written here; Decrypt reports every block as not encrypted,
    /// so the raw bytes are what callers get.
    /// </summary>
    public class VisionAssetLoader : IEnumerator, IDisposable
    {
        /// <summary>
        /// Decrypt result: the data was decrypted.
        /// </summary>
        public const int DECRYPT_OK = 0;

        /// <summary>
        /// Decrypt result: the data carries no encryption, the bytes are used as they are.
        /// </summary>
        public const int DECRYPT_NOT_ENCRYPTED = 1;

        /// <summary>
        /// Decrypt result: the encrypted data failed its check.
        /// </summary>
        public const int DECRYPT_VERIFY_FAILED = -4;

        private string m_strPath;
        private byte[] m_arrBytes;
        private string m_strError;
        private volatile bool m_bDone;
        private bool m_bDisposed;

        /// <summary>
        /// Starts reading the file that url names ("file://" followed by a path, or a plain path)
        /// in the background.
        /// </summary>
        public VisionAssetLoader(string url)
        {
            m_strPath = url != null && url.StartsWith("file://") ? url.Substring("file://".Length) : url;
            ThreadPool.QueueUserWorkItem(Load);
        }

        /// <summary>
        /// The loaded bytes, decrypted where needed; null until loading finished, or when the file
        /// could not be read (see error).
        /// </summary>
        public byte[] bytes
        {
            get { return m_bDone ? m_arrBytes : null; }
        }

        /// <summary>
        /// Why loading failed, or null.
        /// </summary>
        public string error
        {
            get { return m_strError; }
        }

        public bool isDone
        {
            get { return m_bDone; }
        }

        /// <summary>
        /// Decrypts data. result is DECRYPT_OK with the plain bytes returned, DECRYPT_VERIFY_FAILED
        /// when the check fails, or DECRYPT_NOT_ENCRYPTED with data returned unchanged. This
        /// stand-in has no decoder and always answers DECRYPT_NOT_ENCRYPTED.
        /// </summary>
        public static byte[] Decrypt(byte[] data, out int result)
        {
            result = DECRYPT_NOT_ENCRYPTED;
            return data;
        }

        private void Load(object state)
        {
            try
            {
                int nResult;
                byte[] raw = File.ReadAllBytes(m_strPath);
                byte[] plain = Decrypt(raw, out nResult);
                if (nResult == DECRYPT_VERIFY_FAILED)
                {
                    m_strError = "VERIFY FAILED";
                }
                else
                {
                    m_arrBytes = nResult == DECRYPT_OK ? plain : raw;
                }
            }
            catch (Exception ex)
            {
                m_strError = ex.Message;
            }
            m_bDone = true;
        }

        /// <summary>
        /// Keeps the coroutine waiting while the file is still being read.
        /// </summary>
        public bool MoveNext()
        {
            return !m_bDone && !m_bDisposed;
        }

        public void Reset()
        {
        }

        public object Current
        {
            get { return null; }
        }

        /// <summary>
        /// Drops the loaded bytes; a coroutine still waiting on the loader stops waiting.
        /// </summary>
        public void Dispose()
        {
            m_bDisposed = true;
            m_arrBytes = null;
        }
    }
}
