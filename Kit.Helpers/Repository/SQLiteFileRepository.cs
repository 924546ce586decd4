/*
 * Stores SQLite documents as streams under a key whose meaning is left to the subclass through
 * ReadFile, ExistsFile and SaveFile. Loading copies the stored stream into a fresh temporary
 * SQLite file, lets the version service upgrade it, and writes it back when an upgrade ran.
 * Creating and updating write a caller-supplied temporary file to the store. Each load, create and
 * update runs inside _lockService.Lock for its key.
 */
using Kit.Helpers.Cache;
using Kit.Helpers.Service;
using System;
using System.Buffers;
using System.IO;

namespace Kit.Helpers.Repository
{
    /// <summary>
    /// Репозиторий для работы с базой данных SQLiteCore
    /// </summary>
    public abstract class SQLiteFileRepository<TContentKey> : ContentBase<TContentKey>,IContent<TContentKey>
    {
        /// <summary>
        /// Created in the constructor, one per repository instance.
        /// </summary>
        protected readonly ILockService<TContentKey> _lockService;
        protected readonly ISQLiteVersionService _sqLiteVersionService;
        protected readonly string _fileTypeKey;
        #region Data
        public override ContentTypes Type => ContentTypes.Sqlite;
        #endregion

        #region Constructors
        public SQLiteFileRepository(ISQLiteVersionService sqLiteVersionService, ISQLiteGlobalVarRepository sqLiteGlobalVarRepository, string fileTypeKey)
        {
            _lockService = new LockService<TContentKey>();
            _sqLiteVersionService = sqLiteVersionService;
            _fileTypeKey = fileTypeKey;
        }
        #endregion

        #region Support Methods

        protected abstract Stream ReadFile(TContentKey key);

        protected abstract bool ExistsFile(TContentKey key);

        protected abstract void SaveFile(TContentKey key, Stream stream);

        private void CheckFileContentType(IFileContent fileContent) => Check.IsTrue(fileContent is FileContentSqlite, "fileContent is not FileContentSqlite");

        /// <summary>
        /// Path.GetTempFileName creates a new, empty, uniquely named file, which SQLite opens as an
        /// empty database.
        /// </summary>
        private FileContentSqlite CreateTempFile() => new FileContentSqlite(new ConnectionString { Type = ConnectionStringType.SQLite, Value = Path.GetTempFileName() });
        #endregion

        #region IContent
        public IFileContent GetContentData(TContentKey key)
        {
            return _lockService.Lock<FileContentSqlite>(key, () =>
            {
                bool execUpdateByTypes = false;
                // Создаем пустой sqlite файл
                FileContentSqlite fileContent = CreateTempFile();
                try
                { 
                    // Копируем данные из входного потока, в sqlite файл
                    using (Stream srcStream = ReadFile(key))
                    {
                        // Reached with the stream still open; a null stream is reported here
                        // before any copying.
                        Check.IsNotNull(srcStream, "srcStream is null");

                        // OpenWrite does not truncate, which is harmless here because the
                        // temporary file starts out empty.
                        using (FileStream dstStream = File.OpenWrite(fileContent.ConnectionString.Value))
                        {
                            srcStream.CopyTo(dstStream);
                        }
                    }
                    // Если данные не актуальны - обновляем их по id
                    // Это работает на тот случай, если записываемые данные, приходят на сторонний сервер обновленными
                    execUpdateByTypes = _sqLiteVersionService.UpdateByTypes(fileContent);

                    if(execUpdateByTypes)
                    {
                        // Если обновление прошло успешно
                        // записываем его обратно
                        ExecSave(key, fileContent);
                    }

                    return fileContent;
                }
                catch
                {
                    // Удаляем временный фаил для работы, если загрузка не удалась; иначе он
                    // принадлежит вызывающему, как и у GetContentDataDefault
                    if (File.Exists(fileContent.ConnectionString.Value))
                    {
                        File.Delete(fileContent.ConnectionString.Value);
                    }
                    throw;
                }
            });
        }

        /// <summary>
        /// Builds a new document from nothing: it registers "sqlite_all" and then this repository's
        /// own type key, and runs the upgrades, so the file holds the current schema for both. No
        /// key is involved, so no lock is taken, and the temporary file belongs to the caller.
        /// </summary>
        public IFileContent GetContentDataDefault()
        {
            FileContentSqlite fileContent = CreateTempFile();
            _sqLiteVersionService.AppendType(fileContent, FileTypeKeys.SQLiteAll);
            _sqLiteVersionService.AppendType(fileContent, _fileTypeKey);
            _sqLiteVersionService.UpdateByTypes(fileContent);
            return fileContent;
        }

        public bool CreateContentData(TContentKey key, IFileContent content, bool skipIfExists = true)
        {
            // The content type is checked before the lock is taken, so a wrong type never waits on
            // it.
            CheckFileContentType(content);
            return _lockService.Lock(key, () =>
            {
                if(ExistsFile(key))
                {
                    // With skipIfExists true, an existing document is left untouched and false is
                    // returned.
                    if (skipIfExists) return false;
                    // When skipping is not allowed, an existing document is passed to
                    // Check.IsNotTrue with the message that it already exists.
                    Check.IsNotTrue(true, "Документ уже существует");
                }

                ExecSave(key, (FileContentSqlite)content);
                return true;
            });
        }

        public void UpdateContentData(TContentKey key, IFileContent file)
        {
            Check.IsTrue(file is FileContentSqlite, "file is not FileContentSqlite");
            // Unlike CreateContentData, this does not check whether the document exists; it
            // overwrites or creates it.
            _lockService.Lock(key, () =>
            {
                ExecSave(key, (FileContentSqlite)file);
            });

        }

        private void ExecSave(TContentKey key, FileContentSqlite fileContent)
        {
            // Streams the temporary file to SaveFile. All callers reach it while holding the lock
            // for the key.
            using (Stream stream = File.OpenRead(fileContent.ConnectionString.Value))
            {
                SaveFile(key, stream);
            }
        }

        public int GetRowVersion(IFileContent fileContent)
        {
            CheckFileContentType(fileContent);
            // Only SQLite content is accepted; the row version itself comes from the version
            // service.
            return _sqLiteVersionService.GetRowVersion((FileContentSqlite)fileContent);
        }

        #endregion
    }
}
