/*
 * Raises each component type recorded in a SQLite file to the newest version known for it by
 * chaining update steps. The constructor groups steps by type key and notes the highest NewVersion
 * for each key. UpdateByTypes reads the file's version rows. For each known type not yet at that
 * mark, it repeatedly runs the step whose OldVersion equals the current version and writes the new
 * version back. AppendType adds a type at version 0 so that its steps start from the beginning,
 * and row_version is a separate global value that is read and written as text.
 */
using Kit.Helpers.Repository;
using Kit.Helpers.Repository.Xml;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Kit.Helpers.Service
{
    public class SQLiteVersionService : ISQLiteVersionService
    {
        private ISQLiteVersionRepository _fileVersionRepository;

        private ISQLiteGlobalVarRepository _sqLiteGlobalVarRepository;

        private IDictionary<string, List<ISQLiteVersionUpdateItem>> _updateItems;

        private IDictionary<string, int> _latestVersions;

        public SQLiteVersionService(ISQLiteVersionRepository fileVersionRepository,
            ISQLiteGlobalVarRepository sqLiteGlobalVarRepository,
            IEnumerable<ISQLiteVersionUpdateItem> updateItems)
        {
            _fileVersionRepository = fileVersionRepository;
            _sqLiteGlobalVarRepository = sqLiteGlobalVarRepository;
            // A null FileTypeKey is grouped under the empty string, and a null step collection
            // gives an empty map.
            _updateItems = updateItems?.GroupBy(x => x.FileTypeKey ?? string.Empty).ToDictionary(x => x.Key, x => x.ToList()) ?? new Dictionary<string, List<ISQLiteVersionUpdateItem>>();
            _latestVersions = _updateItems.ToDictionary(x => x.Key, x => x.Value.Max(y => y.NewVersion));
        }

        public void AppendType(FileContentSqlite fileContentSqlite, string fileTypeKey)
        {
            // SingleOrDefault throws if the file holds two rows for this type; an existing row
            // keeps its version.
            var typeInfo = _fileVersionRepository.Select(fileContentSqlite)
                .SingleOrDefault(x => x.Type == fileTypeKey);
            if (typeInfo == null)
            {
                _fileVersionRepository.Set(fileContentSqlite, new SQLiteFileVersionInfo { Type = fileTypeKey, Version = 0 });
            }
        }


        /// <summary>
        /// Обновление файла SQLite по типам компонентов
        /// </summary>
        /// <param name="fileContentSqlite"></param>
        public bool UpdateByTypes(FileContentSqlite fileContentSqlite)
        {
            var fileVersionInfos = _fileVersionRepository.Select(fileContentSqlite);
            Check.IsNotNullOrEmpty(fileVersionInfos, "В файле не указана информация о версиях компонентов");
            bool isUpdated = false;
            fileVersionInfos.ForEach(fileVersionInfo => 
            {
                if (!_latestVersions.ContainsKey(fileVersionInfo.Type)) return;
                if (_latestVersions[fileVersionInfo.Type] == fileVersionInfo.Version) return;
                var items = _updateItems[fileVersionInfo.Type];
                var fileVersionInfoIter = fileVersionInfo;
                ISQLiteVersionUpdateItem item = null;
                do
                {
                    // Example: steps 0→1 and 1→2 with the file at 0 run in that order and leave
                    // version 2; a gap, such as a missing 1→2 step, stops the chain at 1.
                    item = items.FirstOrDefault(x => x.OldVersion == fileVersionInfoIter.Version);
                    if (item != null)
                    {
                        item.Execute(fileContentSqlite);
                        fileVersionInfoIter = new SQLiteFileVersionInfo { Type = fileVersionInfo.Type, Version = item.NewVersion };
                        // Each version is saved right after its step, so an exception in a later
                        // step leaves the file at the last finished version.
                        _fileVersionRepository.Set(fileContentSqlite, fileVersionInfoIter);
                        isUpdated = true;
                    }
                }
                while (item != null);
            }
            );
            return isUpdated;
        }

        public int GetRowVersion(FileContentSqlite fileContentSqlite)
        {
            return _sqLiteGlobalVarRepository.Get(fileContentSqlite, "row_version").TryParseToInt32(0);
        }

        public void SetRowVersion(FileContentSqlite fileContentSqlite, int rowVersion)
        {
            _sqLiteGlobalVarRepository.Set(fileContentSqlite, "row_version", rowVersion.ToString());
        }
    }
}
