using Kit.Helpers.Repository;

namespace Kit.Helpers.Service
{
    /// <summary>
    /// Описывает информацию об обновлении 
    /// </summary>
    public abstract class SQLiteVersionUpdateItem : ISQLiteVersionUpdateItem
    {
        /// <summary>
        /// Тип файла
        /// </summary>
        public abstract string FileTypeKey { get; }

        /// <summary>
        /// Старая версия
        /// </summary>
        public abstract int OldVersion { get; }

        /// <summary>
        /// Новая версия
        /// </summary>
        public abstract int NewVersion { get; }

        /// <summary>
        /// Выполнить обновление
        /// </summary>
        /// <param name="file"></param>
        public abstract void Execute(FileContentSqlite file);
    }
}
