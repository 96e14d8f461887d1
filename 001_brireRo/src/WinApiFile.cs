using System.IO;

namespace brireRo
{
    /// <summary>
    /// Reads or writes a file in blocks of raw bytes, as the category and file-type readers and
    /// writer in EvmeraFileReading.cs use it.
    /// </summary>
    public class WinApiFile
    {
        public enum DesiredAccess
        {
            GENERIC_READ,
            GENERIC_WRITE
        }

        private readonly string _path;
        private FileStream _stream;

        public WinApiFile(string path, DesiredAccess access)
        {
            _path = path;
            Open(access);
        }

        /// <summary>
        /// Opens the file, which must exist (a missing file throws). Writing starts at the first
        /// byte and does not shorten the file: WriteSltDat recreates it empty before it writes.
        /// </summary>
        public void Open(DesiredAccess access)
        {
            Close();
            if (access == DesiredAccess.GENERIC_WRITE)
                _stream = new FileStream(_path, FileMode.Open, FileAccess.Write, FileShare.Read);
            else
                _stream = new FileStream(_path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete);
        }

        /// <summary>
        /// Reads count bytes into the start of buffer and returns how many were read: fewer only
        /// at the end of the file, 0 once it is reached. Bytes past those read are left as they
        /// were.
        /// </summary>
        public uint Read(byte[] buffer, uint count)
        {
            int total = 0;
            while (total < count)
            {
                int read = _stream.Read(buffer, total, (int)count - total);
                if (read == 0)
                    break;
                total += read;
            }
            return (uint)total;
        }

        /// <summary>
        /// Writes count bytes at the current position and returns count: the buffer, then zeros
        /// where count runs past its end.
        /// </summary>
        public uint Write(byte[] buffer, uint count)
        {
            int fromBuffer = (int)System.Math.Min(count, (uint)buffer.Length);
            _stream.Write(buffer, 0, fromBuffer);
            _stream.Write(new byte[count - fromBuffer], 0, (int)count - fromBuffer);
            return count;
        }

        public void Close()
        {
            if (_stream != null)
            {
                _stream.Close();
                _stream = null;
            }
        }
    }
}
