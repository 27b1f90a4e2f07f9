/*
 * Wraps a file or stream holding an archive of named entries, keeps them in an in-memory catalog
 * keyed by path, and rewrites the whole archive on Save. The constructors open the stream and,
 * when it is readable, load the catalog by asking CabEntry to read records until none remain.
 * Entry operations look up CabEntry objects in Entries and hand reading, writing, renaming and
 * removal to them, creating a new CabEntry when a write targets an unknown path. Save truncates
 * the stream, has each entry write its local data, then appends the catalog records and a 22-byte
 * ZIP end-of-central-directory record, and closes the stream.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace App.Archive
{
    sealed class ZipArchive
    {
        /// <summary>
        /// Keyed with OrdinalIgnoreCase, so "A.txt" and "a.TXT" are one entry; Values come out
        /// sorted by that comparer, and Save relies on this one order for both the local data and
        /// the catalog records.
        /// </summary>
        internal SortedDictionary<string, CabEntry> Entries;
        /// <summary>
        /// Stays null when the path constructor gets FileAccess.Write, in which case Save creates
        /// the file itself.
        /// </summary>
        internal Stream ArchiveStream;
        private FileAccess fileAccess;
        /// <summary>
        /// Null when built from a stream, which ToString reports as "stream".
        /// </summary>
        private string filePath;
        private bool isSaved;

        public ZipArchive(string path)
            : this(path, FileAccess.Read)
        {
        }

        public ZipArchive(string path, FileAccess access)
        {
            this.Entries = new SortedDictionary<string, CabEntry>(StringComparer.OrdinalIgnoreCase);
            this.filePath = path;
            this.fileAccess = access;
            // Read requires an existing file, ReadWrite creates one if absent, and Write opens
            // nothing yet, so no catalog is read for it.
            switch (access)
            {
                case FileAccess.Read:
                    this.ArchiveStream = new FileStream(path, FileMode.Open, access);
                    break;
                case FileAccess.ReadWrite:
                    this.ArchiveStream = new FileStream(path, FileMode.OpenOrCreate, access);
                    break;
            }
            if (this.ArchiveStream != null)
            {
                this.ReadCatalog(this.ArchiveStream);
            }
        }

        public ZipArchive(Stream stream, FileAccess access)
        {
            this.Entries = new SortedDictionary<string, CabEntry>(StringComparer.OrdinalIgnoreCase);
            this.fileAccess = access;
            this.ArchiveStream = stream;
            // Read and ReadWrite both have the Read bit and load the catalog; only pure Write
            // takes the CanWrite check.
            if ((access & FileAccess.Read) != 0)
            {
                if (!stream.CanRead)
                {
                    throw new Exception("[~rS6xHlGn1odt53oe4KB$@Y!jCf2tSqS|xGS)&*scxKCvyF!)-Sil6C!rtL4xGv#Sb)SDRLlK77#di#LnPrD2AA)=Qng&*FEFhu+2&Ogpv%yE@#tgFfnVH@pK+C7@Y+DGvqtu2rknz]");
                }
                this.ReadCatalog(stream);
            }
            else if ((access & FileAccess.Write) != 0)
            {
                if (!stream.CanWrite)
                {
                    throw new Exception("[~rS6xHlGn1odt53oe4KB$@Y!jCf2tSqS|xGS)&*scxKCvyF!)-Sil6C!rtL4xGv#Sb)SDRLlK77#di#LnPrD2AA)=Qng&*FEFhu+2&Ogpv%yE@#tgFfnVH@pK+C7@Y+DGvqtu2rknz]");
                }
            }
        }

        public IEnumerable<CabEntry> Files
        {
            get { return this.Entries.Values; }
        }

        public IEnumerable<CabEntry> EnumerateEntries(string dirPath, SearchOption searchOption)
        {
            foreach (CabEntry file in this.Entries.Values)
            {
                // The prefix test ignores case, matching the comparer of Entries.
                if (file.Name.StartsWith(dirPath, StringComparison.OrdinalIgnoreCase))
                {
                    string localP = file.Name;
                    // An entry whose name equals dirPath exactly is not returned.
                    if (localP.Length > dirPath.Length)
                    {
                        // The search starts one character past the prefix to skip the separator
                        // that follows it: for dirPath "a", the name "a/b" has no later separator
                        // and is returned, while "a/b/c" is returned only with AllDirectories.
                        if (searchOption == SearchOption.AllDirectories
                            || localP.IndexOf(Path.DirectorySeparatorChar, dirPath.Length + 1) < 0)
                        {
                            yield return file;
                        }
                    }
                }
            }
        }

        public CabEntry this[string path]
        {
            get
            {
                // Unlike OpenEntry and the other lookups that index Entries directly and throw
                // KeyNotFoundException, this returns null for an unknown path.
                CabEntry file = null;
                this.Entries.TryGetValue(path, out file);
                return file;
            }
        }

        public Stream OpenEntry(string path)
        {
            return this.Entries[path].OpenRead();
        }

        public Stream OpenWrite(string path)
        {
            CabEntry file;
            // A missing path gets a fresh CabEntry bound to this archive before opening it for
            // writing.
            if (!this.Entries.TryGetValue(path, out file))
            {
                file = new CabEntry(this, path);
            }
            return file.OpenWrite();
        }

        public bool IsReadOnly
        {
            get
            {
                // A Write-only archive counts as not read-only.
                return this.fileAccess == FileAccess.Read;
            }
            set
            {
                // With an open stream the requested mode must match what the stream can do,
                // otherwise an exception is thrown and fileAccess is left unchanged.
                if (this.ArchiveStream != null)
                {
                    if (value)
                    {
                        if (!this.ArchiveStream.CanRead)
                        {
                            throw new Exception("[~rS6xHlGn1odt53oe4KB$@Y!jCf2tSqS|xGS)&*scxKCvyF!)-Sil6C!rtL4xGv#Sb)SDRLlK77#di#LnPrD2AA)=Qng&*FEFhu+2&Ogpv%yE@#tgFfnVH@pK+C7@Y+DGvqtu2rknz]");
                        }
                        this.fileAccess = FileAccess.Read;
                    }
                    else
                    {
                        if (!this.ArchiveStream.CanWrite)
                        {
                            throw new ArgumentException("[~rS6xHlGn1odt53oe4KB$@Y!jCf2tSqS|xGS)&*scxKCvyF!)-Sil6C!rtL4xGv#Sb)SDRLlK77#di#LnPrD2AA)=Qng&*FEFhu+2&Ogpv%yE@#tgFfnVH@pK+C7@Y+DGvqtu2rknz]");
                        }
                        // A writable stream that can also read becomes ReadWrite, otherwise Write.
                        this.fileAccess = this.ArchiveStream.CanRead ? FileAccess.ReadWrite : FileAccess.Write;
                    }
                }
                else if (!value)
                {
                    // With no stream yet there is nothing to check, so the flag is simply set.
                    this.fileAccess = FileAccess.ReadWrite;
                }
                else
                {
                    this.fileAccess = FileAccess.Read;
                }
            }
        }

        public void Save()
        {
            this.isSaved = true;
            // When read-only, nothing is written but the stream is still closed.
            if (!IsReadOnly)
            {
                if (this.ArchiveStream == null)
                    this.ArchiveStream = new FileStream(this.filePath, FileMode.Create);

                // Rewinding and truncating means the archive is rebuilt from scratch, so leftover
                // bytes from a longer earlier version cannot remain.
                this.ArchiveStream.Position = 0;
                this.ArchiveStream.SetLength(0);

                // Local entry data is written first, so the catalog written after it starts at the
                // offset just past the last entry.
                foreach (CabEntry file in this.Entries.Values)
                {
                    file.WriteLocalEntry(this.ArchiveStream);
                }

                this.WriteCatalog(this.ArchiveStream);
            }
            this.ArchiveStream.Close();
        }

        public void RemoveAll()
        {
            this.Entries.Clear();
        }

        public int Count { get { return this.Entries.Count; } }

        public bool ContainsEntry(string path)
        {
            return this.Entries.ContainsKey(path);
        }

        public void SetEntryText(string path, string value)
        {
            this.Entries[path].SetText(value);
        }

        public bool Remove(string path)
        {
            CabEntry file;
            if (!this.Entries.TryGetValue(path, out file))
                return false;

            file.Remove();
            return true;
        }

        public void Rename(string path, string pathTo)
        {
            this.Entries[path].Rename(pathTo);
        }

        public void AddFile(string sourceLocal, string pathTo)
        {
            using (Stream s = new FileStream(sourceLocal, FileMode.Open, System.IO.FileAccess.Read, FileShare.Read | FileShare.Write | FileShare.Delete))
            using (Stream f = this.OpenWrite(pathTo))
            {
                CabEntry.CopyStream(s, f);
            }

            // The indexer returns null for unknown paths, so this line needs the written entry to
            // be findable under pathTo; it copies the source file's timestamp onto it.
            this[pathTo].LastWriteTime = System.IO.File.GetLastWriteTime(sourceLocal);
        }

        public int DeleteEntries(string dirPath)
        {
            int count = 0;
            // The matches are copied into a list first, so the loop does not iterate Entries
            // directly while Remove runs.
            List<CabEntry> eFiles = new List<CabEntry>(this.EnumerateEntries(dirPath, SearchOption.AllDirectories));
            foreach (CabEntry file in eFiles)
            {
                file.Remove();
                count++;
            }
            return count;
        }

        public void ExtractEntries(string dirPath, string pathTo)
        {
            foreach (CabEntry file in this.EnumerateEntries(dirPath, SearchOption.AllDirectories))
            {
                // The name relative to dirPath keeps the subfolder structure under pathTo, and the
                // directory is created before the target file is opened.
                string name = GetRelativePath(file.Name, dirPath);
                string target = Path.Combine(pathTo, name);
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                using (Stream s = file.OpenRead())
                using (Stream f = new FileStream(target, FileMode.Create))
                {
                    CabEntry.CopyStream(s, f);
                }
            }
        }

        public void AddDirectory(string dirPath, string pathTo)
        {
            foreach (string sourceFile in Directory.GetFiles(dirPath, "*", SearchOption.AllDirectories))
            {
                string name = GetRelativePath(sourceFile, dirPath);
                this.AddFile(sourceFile, Path.Combine(pathTo, name));
            }
        }

        public StreamReader OpenTextReader(string path)
        {
            return this.Entries[path].OpenTextReader();
        }

        public TextWriter CreateTextWriter(string path)
        {
            CabEntry file;
            if (!this.Entries.TryGetValue(path, out file))
            {
                file = new CabEntry(this, path);
            }
            return file.CreateTextWriter();
        }

        public string ReadText(string path)
        {
            return this.Entries[path].ReadText();
        }

        public void WriteText(string path, string text)
        {
            CabEntry file;
            if (!this.Entries.TryGetValue(path, out file))
            {
                file = new CabEntry(this, path);
            }
            file.WriteText(text);
        }

        public override string ToString()
        {
            string path = this.filePath;
            if (this.filePath == null)
            {
                path = "stream";
            }
            // The count shown is the number of entries currently held in Entries.
            return "ZipArchive " + path + " with " + this.Entries.Count;
        }

        ~ZipArchive()
        {
        }

        internal static string GetRelativePath(string a, string b)
        {
            // Assumes a begins with b and only skips b.Length characters: for a "root/sub/x.txt"
            // and b "root" the position is 4, the separator is skipped, and "sub/x.txt" is
            // returned; an empty b returns a unchanged.
            int position = b.Length;
            if (position == 0)
                return a;

            while (position < a.Length && a[position] == Path.DirectorySeparatorChar)
                position++;

            string str = a.Substring(position);
            return str;
        }

        private void ReadCatalog(Stream stream)
        {
            CabEntry entry;
            // Reads records one after another until ReadFromCatalog returns null, which ends the
            // catalog.
            do
            {
                entry = CabEntry.ReadFromCatalog(this);
            }
            while (entry != null);
        }

        private void WriteCatalog(Stream stream)
        {
            // posIni is where the catalog begins, right after all local entry data.
            long posIni = stream.Position;
            foreach (CabEntry file in this.Entries.Values)
            {
                file.WriteCatalogRecord(stream);
            }
            long posFin = stream.Position;
            // The 22 bytes are a 4-byte signature, four 2-byte fields, two 4-byte fields and a
            // 2-byte comment length: 4+8+8+2.
            EndOfCentralDirectory endRecord = new EndOfCentralDirectory(22);
            endRecord.WriteUInt32(CabEntry.EndSignature);
            // Disk number and the disk holding the catalog are both 0, as for a single-file
            // archive.
            endRecord.WriteUInt16(0);
            endRecord.WriteUInt16(0);
            // The same count fills the entries-on-this-disk and total-entries fields; more than
            // 65535 entries is truncated by the ushort cast.
            endRecord.WriteUInt16((ushort)this.Entries.Count);
            endRecord.WriteUInt16((ushort)this.Entries.Count);
            // Catalog size and start offset: if entry data ends at 1000 and the records take 150
            // bytes, size is 150 and offset is 1000.
            endRecord.WriteUInt32((uint)(posFin - posIni));
            endRecord.WriteUInt32((uint)posIni);
            // Comment length 0, so no comment follows the record.
            endRecord.WriteUInt16(0);
            endRecord.WriteTo(stream);
        }
    }
}
