/*
 * SQLite document store whose key is a full path on disk, so reading, existence checks and saving
 * go straight to that file.
 */
using Kit.Helpers.Service;
using System;
using System.Collections.Generic;
using System.IO;

namespace Kit.Helpers.Repository
{
    public class SQLiteFileFullPathRepository : SQLiteFileRepository<string>
    {
        public SQLiteFileFullPathRepository(ISQLiteVersionService sqLiteVersionService, ISQLiteGlobalVarRepository sqLiteGlobalVarRepository, string fileTypeKey)
            :base(sqLiteVersionService, sqLiteGlobalVarRepository, fileTypeKey)
        {
        }

        protected override bool ExistsFile(string fullPath) => File.Exists(fullPath);

        /// <summary>
        /// OpenOrCreate creates an empty file when the path does not exist yet, instead of
        /// throwing.
        /// </summary>
        protected override Stream ReadFile(string fullPath) => File.Open(fullPath, FileMode.OpenOrCreate);

        protected override void SaveFile(string fullPath, Stream stream)
        {
            using (var file = File.Open(fullPath, FileMode.Create))
            {
                long startPosition = 0;
                if (stream.CanSeek) startPosition = stream.Position;
                stream.CopyTo(file);
                // For seekable streams the position is put back where it was, so the caller can
                // read the stream again.
                if (stream.CanSeek) stream.Position = startPosition;
            }
        }

        /// <summary>
        /// An existing file is loaded, and written back if it was upgraded; a missing file is
        /// created from the default document with the current schema. The temporary working copy
        /// is deleted afterwards.
        /// </summary>
        public void Init(string fullPath)
        {
            if (File.Exists(fullPath))
                File.Delete(((FileContentSqlite)GetContentData(fullPath)).ConnectionString.Value);
            else
            {
                var content = (FileContentSqlite)GetContentDataDefault();
                CreateContentData(fullPath, content);
                File.Delete(content.ConnectionString.Value);
            }
        }
    }

}
