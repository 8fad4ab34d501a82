using System;
using System.IO;
using System.Text;
using System.Web;

namespace RentaRel.BusinessPlatform.Common.Web.Utility
{
    /// <summary>
    /// A response filter that holds back what the page writes and, when the response is closed,
    /// hands the whole text to the <see cref="TransformString"/> handlers in turn before writing
    /// the result to the filter it wraps.
    /// </summary>
    public class ResponseFilterStream : Stream
    {
        private readonly Stream m_inner;
        private readonly Encoding m_encoding;
        private readonly MemoryStream m_buffer = new MemoryStream();
        private bool m_closed;

        public ResponseFilterStream(Stream a_inner)
        {
            m_inner = a_inner;
            m_encoding = HttpContext.Current?.Response.ContentEncoding ?? Encoding.UTF8;
        }

        /// <summary>
        /// Rewrites the response text; each handler gets the previous one's result.
        /// </summary>
        public event Func<string, string> TransformString;

        public override bool CanRead => false;
        public override bool CanSeek => false;
        public override bool CanWrite => !m_closed;
        public override long Length => m_buffer.Length;

        public override long Position
        {
            get => m_buffer.Position;
            set => throw new NotSupportedException();
        }

        public override void Write(byte[] a_buffer, int a_offset, int a_count) => m_buffer.Write(a_buffer, a_offset, a_count);

        /// <summary>
        /// Nothing goes out before the response is closed.
        /// </summary>
        public override void Flush()
        {
        }

        public override void Close()
        {
            if (m_closed)
            {
                return;
            }
            m_closed = true;
            var text = m_encoding.GetString(m_buffer.ToArray());
            var handlers = TransformString;
            if (handlers != null)
            {
                foreach (Func<string, string> handler in handlers.GetInvocationList())
                {
                    text = handler(text);
                }
            }
            if (m_inner != null)
            {
                var bytes = m_encoding.GetBytes(text);
                m_inner.Write(bytes, 0, bytes.Length);
                m_inner.Flush();
                m_inner.Close();
            }
            base.Close();
        }

        public override int Read(byte[] a_buffer, int a_offset, int a_count) => throw new NotSupportedException();
        public override long Seek(long a_offset, SeekOrigin a_origin) => throw new NotSupportedException();
        public override void SetLength(long a_value) => throw new NotSupportedException();
    }
}
