using System;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using System.IO;

namespace LorriMex
{
    /// <summary>
    /// Base stream. binaryWriter and binaryReader are built over the same stream, so reads and
    /// writes share one position.
    /// </summary>
    public abstract class RStream: IDisposable
    {
        public BinaryWriter binaryWriter;
        public BinaryReader binaryReader;

        private FileStream fileStream;
        private string filename;
        public Stream stream;
        public RStream(): this(new MemoryStream())
        {
            
        }

        public RStream(byte[] bytes): this(new MemoryStream(bytes))
        {

        }

        protected System.Runtime.Serialization.IFormatter formatter =
            new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();

        public RStream(Stream stream)
        {
            Stream = stream;
        }

        /// <summary>
        /// Opens the file, or creates it, for reading and writing. Other handles may read it but
        /// not write it (FileShare.Read). The lock covers the file's length at the time it is
        /// opened.
        /// </summary>
        public RStream(string filename)
        {
            try {
                string ds = Path.GetDirectoryName(filename);
                if (ds.IsNotEmpty()) {
                    Directory.CreateDirectory(ds);
                }
                if (filename.IsEmpty()) {
                    filename = "";
                }
                fileStream = new FileStream(filename, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.Read);
                fileStream.Lock(0, fileStream.Length);
                fileStream.Position = 0L;
                // File access goes through a BufferedStream, so written data reaches the file on
                // Flush or when the stream is closed.
                BufferedStream bufferedStream = new BufferedStream(fileStream);
                bufferedStream.Position = 0L;
                Stream = bufferedStream;
                Position = 0L;
            } catch (Exception e) {
                throw e;
            }
        }

        ~RStream()
        {
            // Finalizer calls Dispose(false)
            Dispose(false);
        }

        public void Close()
        {
            Dispose();
        }

        public virtual void Dispose ()
        {
            Dispose(true);
            // This object will be cleaned up by the Dispose method.
            // Therefore, you should call GC.SuppressFinalize to
            // take this object off the finalization queue 
            // and prevent finalization code for this object
            // from executing a second time.
            GC.SuppressFinalize(this);
        }

        // Dispose(bool disposing) executes in two distinct scenarios.
        // If disposing equals true, the method has been called directly
        // or indirectly by a user's code. Managed and unmanaged resources
        // can be disposed.
        // If disposing equals false, the method has been called by the 
        // runtime from inside the finalizer and you should not reference 
        // other objects. Only unmanaged resources can be disposed.
        protected virtual void Dispose(bool disposing)
        {
            // Closing the writer also closes the stream it wraps, which for a file flushes the
            // BufferedStream to disk.
            if(disposing)
            {
                // If disposing equals true, dispose all managed 
                // and unmanaged resources.
                if(binaryWriter != null)
                {
                    binaryWriter.Close();
                }
				if(binaryReader != null)
				{
					binaryReader.Close();
				}
            }
        }

        public void Flush()
        {
            stream.Flush();
        }

        public virtual object Obj
        {
            get {
                return null;
            }
            set {
            }
        }

        public Stream Stream
        {
            get {
                return stream;
            }
            set {
                // Setting Stream builds a new writer and a new reader over the new stream; the
                // previous ones are not closed.
                stream = value;
                binaryWriter = new BinaryWriter(stream, Encoding.GetEncoding("GB2312"));
				binaryReader = new BinaryReader(stream, Encoding.GetEncoding("GB2312"));
            }
        }

        public virtual long Position
        {
            get {
                return stream.Position;
            }
            set {
                // Sometimes seeking doesn't work FIRST time - so we loop round a few times
                // (probably only happens if we're attempting to create a big buffer and can't create a contiguous memory area)
                while(Position != value) {
                    stream.Position = value;
                }
				// THEN do reading
				while(binaryReader.BaseStream.Position != value) {
					binaryReader.BaseStream.Position = value;
				}
            }
        }

        public long Length
        {
            get {
                return stream.Length;
            }
            set {
                stream.SetLength(value);
            }
        }

        public bool IsEof
        {
            get {
                // True when the position has reached the current length.
                return Position == Length;
            }
        }
    
        /// <summary>
        /// Drops everything after the current position.
        /// </summary>
        public void Truncate()
        {
            Length = Position;
        }

        public byte[] Bytes
        {
            get {
                stream.Position = 0;
                int l = (int)Length;
                byte[] bs = new byte[l];
                stream.Read(bs, 0, l);
                return bs;
            }
            // Writes the raw bytes at the current position with no length prefix; it does not
            // replace the existing content.
            set {
                binaryWriter.Write(value);
            }
        }

        public string Filename
        {
            get {
                // Only a bare FileStream reports a name. The filename constructor wraps the file
                // in a BufferedStream, so this returns null for it.
                if (stream is FileStream) {
                    return ((FileStream)stream).Name;
                } else {
                    return null;
                }
            }
        }

        public byte[] ReadBytes(int count)
        {
            // Returns fewer than count bytes if the end of the stream comes first.
            return binaryReader.ReadBytes(count);
        }

        public char[] ReadChars(int count)
        {
            return binaryReader.ReadChars(count);
        }

        public string ReadCharString(int count)
        {
            return new string(ReadChars(count));
        }
    }

    public class RStrings : System.Collections.Generic.List<string>
    {
        public RStrings()
        {
            
        }

        public RStrings(string[] items)
        {
            foreach (string item in items) {
                Add(item);
            }
        }
    }

    public class RDateStr
    {
        private DateTime date;
        private string str;

        public RDateStr(DateTime date, string str)
        {
            this.date = date;
            this.str = str;
        }

        public DateTime Date
        {
            get {
                return date;
            }
        }

        public string Str
        {
            get {
                return str;
            }
        }
    }

    public class RDateStrs: System.Collections.Generic.List<RDateStr>
    {
        public RDateStrs()
        {
            
        }
    }
}
