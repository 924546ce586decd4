/*
 * Builds full-path SQLite repositories that share the injected version and global-variable
 * services and differ only in the file type key that decides which schema their new documents
 * receive.
 */
using Kit.Helpers.Service;

namespace Kit.Helpers.Repository
{
    /// <summary>
    /// Фабрика для создания контента SQLiteFileFullPathRepository
    /// </summary>
    public class SQLiteFileFullPathFactory : ISQLiteFileFullPathFactory
    {
        private readonly ISQLiteVersionService _sqLiteVersionService;
        private readonly ISQLiteGlobalVarRepository _sqLiteGlobalVarRepository;
        public SQLiteFileFullPathFactory(ISQLiteVersionService sqLiteVersionService, ISQLiteGlobalVarRepository sqLiteGlobalVarRepository) 
        {
            _sqLiteVersionService = sqLiteVersionService;
            _sqLiteGlobalVarRepository = sqLiteGlobalVarRepository;
        }


        /// <summary>
        /// Every call returns a new repository; nothing is kept per type key.
        /// </summary>
        public SQLiteFileFullPathRepository Create(string fileTypeKey) => new SQLiteFileFullPathRepository(_sqLiteVersionService, _sqLiteGlobalVarRepository, fileTypeKey);
    }

}
