/*
 * Represents one ZIP entry whose stored bytes stay in memory. ReadFromCatalog walks the central
 * directory one record per call and pulls each entry's raw data from its local header. OpenWrite
 * buffers new content and deflates it into the entry when the writer is disposed; OpenRead
 * inflates the bytes again for method 8 and returns them as they are otherwise. When saving,
 * WriteLocalEntry must run for an entry before WriteCatalogRecord, because it records the offset
 * that the central record points to. Each entry adds itself to archive.Entries under its name when
 * it is constructed.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace App.Archive
{
    /// <summary>
    /// One entry of a ZipArchive; its raw (stored or deflated) data is kept in memory.
    /// </summary>
    sealed class CabEntry
    {
        /// <summary>
        /// Standard ZIP signatures: central directory record, local file header and
        /// end-of-central-directory record.
        /// </summary>
        private const uint CatalogSignature = 0x02014b50;
        private const uint HeaderSignature = 0x04034b50;
        internal const uint EndSignature = 0x06054b50;
        /// <summary>
        /// ZIP compression method 8 is deflate; 0x800 is general-purpose flag bit 11, which marks
        /// names as UTF-8.
        /// </summary>
        private const ushort Deflated = 8;
        private const ushort Utf8Names = 0x800;

        private readonly ZipArchive archive;
        /// <summary>
        /// Holds the entry's bytes as stored in the archive, compressed when method is Deflated;
        /// empty until read or written.
        /// </summary>
        private byte[] data = new byte[0];
        private ushort method;
        private uint crc;
        /// <summary>
        /// size is the uncompressed length; offset is where WriteLocalEntry put the local header,
        /// and WriteCatalogRecord writes it out.
        /// </summary>
        private uint size;
        private long offset;

        public CabEntry(ZipArchive archive, string name)
        {
            this.archive = archive;
            this.Name = name;
            this.LastWriteTime = DateTime.Now;
            // Registers itself through the Entries indexer, so the entry can be found by name as
            // soon as it exists.
            archive.Entries[name] = this;
        }

        public string Name { get; private set; }

        public DateTime LastWriteTime { get; set; }

        internal static CabEntry ReadFromCatalog(ZipArchive archive)
        {
            Stream stream = archive.ArchiveStream;
            BinaryReader reader = new BinaryReader(stream, Encoding.UTF8, true);
            // On the first call, while the archive holds no entries, this finds the
            // end-of-central-directory record by scanning backwards. That record is at least 22
            // bytes long and may carry a comment of up to 65535 bytes, so it starts between Length
            // - 65557 and Length - 22. For a 1000-byte file without a comment, the scan checks 978
            // first and finds it there.
            if (archive.Count == 0)
            {
                long first = Math.Max(0, stream.Length - 65557);
                long end = stream.Length - 22;
                while (end >= first)
                {
                    stream.Position = end;
                    if (reader.ReadUInt32() == EndSignature)
                        break;
                    end--;
                }
                if (end < first)
                    return null;
                // Offset 16 of the end record holds the start of the central directory, so the
                // stream jumps there. Later calls skip this step and continue where the previous
                // call left the stream.
                stream.Position = end + 16;
                stream.Position = reader.ReadUInt32();
            }

            // Returning null ends the walk. Past the last central record come the end record's
            // bytes, whose signature does not match, or fewer than the 46 bytes of a record
            // remain.
            if (stream.Position + 46 > stream.Length || reader.ReadUInt32() != CatalogSignature)
                return null;

            // Skips version made by and version needed, then the flags. The name is decoded as
            // UTF-8 whether or not flag 0x800 is set.
            reader.ReadUInt32();
            reader.ReadUInt16();
            ushort method = reader.ReadUInt16();
            uint dosTime = reader.ReadUInt32();
            uint crc = reader.ReadUInt32();
            uint packedSize = reader.ReadUInt32();
            uint size = reader.ReadUInt32();
            int nameLength = reader.ReadUInt16();
            // The extra field and comment lengths are summed only to find where the next record
            // begins.
            int skipped = reader.ReadUInt16() + reader.ReadUInt16();
            // Skips the disk number and internal attributes (2 bytes each) and the external
            // attributes (4 bytes) to reach the local header offset.
            reader.ReadBytes(8);
            uint offset = reader.ReadUInt32();
            CabEntry entry = new CabEntry(archive, Encoding.UTF8.GetString(reader.ReadBytes(nameLength)));
            entry.method = method;
            entry.crc = crc;
            entry.size = size;
            entry.LastWriteTime = FromDosTime(dosTime);
            // Saved before seeking away, so the stream can be put back at the next central record
            // for the following call.
            long next = stream.Position + skipped;

            // The local header has its own name and extra lengths at bytes 26 and 28 of its 30
            // fixed bytes, and these can differ from the central ones, so the data start is
            // computed from them. A 9-byte name with no extra field gives 30 + 9 + 0 = 39.
            stream.Position = offset + 26;
            int header = 30 + reader.ReadUInt16() + reader.ReadUInt16();
            stream.Position = offset + header;
            // Keeps the data packed; decompression waits until OpenRead.
            entry.data = reader.ReadBytes((int)packedSize);
            stream.Position = next;
            return entry;
        }

        internal Stream OpenRead()
        {
            // Wraps the buffer read-only, so each call gives a fresh stream from the start. Any
            // method other than 8 is returned unchanged.
            Stream raw = new MemoryStream(this.data, false);
            return this.method == Deflated ? new DeflateStream(raw, CompressionMode.Decompress) : raw;
        }

        internal Stream OpenWrite()
        {
            // The entry's content changes only when this stream is disposed, not as bytes are
            // written.
            return new EntryStream(this);
        }

        internal StreamReader OpenTextReader()
        {
            return new StreamReader(this.OpenRead());
        }

        internal TextWriter CreateTextWriter()
        {
            // StreamWriter defaults to UTF-8 without a byte order mark. Disposing it disposes the
            // EntryStream, which stores the text.
            return new StreamWriter(this.OpenWrite());
        }

        internal string ReadText()
        {
            using (StreamReader reader = this.OpenTextReader())
                return reader.ReadToEnd();
        }

        internal void WriteText(string text)
        {
            // The using block is what commits the text into the entry.
            using (TextWriter writer = this.CreateTextWriter())
                writer.Write(text);
        }

        internal void SetText(string text)
        {
            this.WriteText(text);
        }

        internal void Remove()
        {
            this.archive.Entries.Remove(this.Name);
        }

        internal void Rename(string name)
        {
            // Removal looks up the old name, so it has to run before Name changes.
            this.Remove();
            this.Name = name;
            this.archive.Entries[name] = this;
        }

        internal static void CopyStream(Stream source, Stream target)
        {
            source.CopyTo(target);
        }

        internal void WriteLocalEntry(Stream stream)
        {
            // Must run before WriteCatalogRecord for this entry, which writes this offset.
            this.offset = stream.Position;
            byte[] name = Encoding.UTF8.GetBytes(this.Name);
            // 30 bytes: the signature, 24 bytes of shared fields and a zero extra-field length.
            EndOfCentralDirectory header = new EndOfCentralDirectory(30);
            header.WriteUInt32(HeaderSignature);
            this.WriteFields(header, name.Length);
            header.WriteUInt16(0);
            header.WriteTo(stream);
            stream.Write(name, 0, name.Length);
            stream.Write(this.data, 0, this.data.Length);
        }

        internal void WriteCatalogRecord(Stream stream)
        {
            byte[] name = Encoding.UTF8.GetBytes(this.Name);
            // 46 bytes: the signature, version made by and 24 shared bytes. Then come zero extra,
            // comment, disk and internal-attribute fields, zero external attributes and the local
            // header offset.
            EndOfCentralDirectory record = new EndOfCentralDirectory(46);
            record.WriteUInt32(CatalogSignature);
            record.WriteUInt16(20);
            this.WriteFields(record, name.Length);
            record.WriteUInt16(0);
            record.WriteUInt16(0);
            record.WriteUInt16(0);
            record.WriteUInt16(0);
            record.WriteUInt32(0);
            record.WriteUInt32((uint)this.offset);
            record.WriteTo(stream);
            stream.Write(name, 0, name.Length);
        }

        private void WriteFields(EndOfCentralDirectory record, int nameLength)
        {
            // DOS dates cannot go below 1980, so earlier times are written as the start of 1980.
            DateTime time = this.LastWriteTime.Year < 1980 ? new DateTime(1980, 1, 1) : this.LastWriteTime;
            record.WriteUInt16(20);
            record.WriteUInt16(Utf8Names);
            record.WriteUInt16(this.method);
            // Packs the date into the high 16 bits and the time into the low 16. Seconds are
            // stored halved, so 13:05:07 is written as 13, 5 and 3 and read back as 13:05:06.
            record.WriteUInt32((uint)((time.Year - 1980) << 25 | time.Month << 21 | time.Day << 16 | time.Hour << 11 | time.Minute << 5 | time.Second / 2));
            record.WriteUInt32(this.crc);
            record.WriteUInt32((uint)this.data.Length);
            record.WriteUInt32(this.size);
            record.WriteUInt16((ushort)nameLength);
        }

        private static DateTime FromDosTime(uint value)
        {
            try
            {
                // Unpacks the fields that WriteFields packs. A field out of range, such as month
                // 0, throws in the DateTime constructor and gives DateTime.MinValue instead.
                return new DateTime((int)(value >> 25) + 1980, (int)(value >> 21) & 15, (int)(value >> 16) & 31,
                    (int)(value >> 11) & 31, (int)(value >> 5) & 63, (int)(value & 31) * 2);
            }
            catch (ArgumentOutOfRangeException)
            {
                return DateTime.MinValue;
            }
        }

        private void SetContent(byte[] content)
        {
            // The DeflateStream must be disposed before ToArray so that its final block reaches
            // packed; leaveOpen keeps packed usable for that.
            using (MemoryStream packed = new MemoryStream())
            {
                using (DeflateStream deflate = new DeflateStream(packed, CompressionMode.Compress, true))
                    deflate.Write(content, 0, content.Length);
                this.data = packed.ToArray();
            }
            // Always deflates, even empty content, so written entries never use method 0.
            this.method = Deflated;
            this.size = (uint)content.Length;
            // Bitwise CRC-32 with the reflected polynomial 0xedb88320, as ZIP requires. -(int)(crc
            // & 1) is all ones when the low bit is set and zero otherwise, so the polynomial is
            // XORed in only then. Empty content leaves 0xffffffff, whose complement is 0.
            uint crc = 0xffffffff;
            foreach (byte b in content)
            {
                crc ^= b;
                for (int bit = 0; bit < 8; bit++)
                    crc = (crc >> 1) ^ (0xedb88320 & (uint)-(int)(crc & 1));
            }
            this.crc = ~crc;
        }

        private sealed class EntryStream : MemoryStream
        {
            private CabEntry entry;

            internal EntryStream(CabEntry entry)
            {
                this.entry = entry;
            }

            protected override void Dispose(bool disposing)
            {
                // Clearing entry makes a second Dispose a no-op, so the content is stored once.
                // ToArray runs before the base class closes the stream.
                if (disposing && this.entry != null)
                {
                    this.entry.SetContent(this.ToArray());
                    this.entry = null;
                }
                base.Dispose(disposing);
            }
        }
    }
}
