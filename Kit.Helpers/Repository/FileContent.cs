/*
 * Wrappers that carry a document's content together with its ContentTypes kind. The XML variant
 * holds an XmlDocument and the SQLite variant holds an IConnectionString, both exposed untyped
 * through Content, so callers compare Type before casting.
 */
using System.Xml;

namespace Kit.Helpers.Repository
{
    public abstract class FileContent : IFileContent
    {
        #region IFileContent
        public abstract ContentTypes Type { get; }
        public object Content { get; set; }
        #endregion
    }

    public class FileContentXml : FileContent
    {
        #region Data
        public override ContentTypes Type => ContentTypes.Xml;
        #endregion

        #region Constructor
        public FileContentXml(XmlDocument xmlDocument)
        {
            Content = xmlDocument;
        }
        #endregion
    }

    public class FileContentSqlite : FileContent
    {
        #region Data
        public override ContentTypes Type => ContentTypes.Sqlite;
        /// <summary>
        /// The cast throws if Content has since been set to something other than an
        /// IConnectionString.
        /// </summary>
        public IConnectionString ConnectionString => (IConnectionString)Content;
        #endregion

        #region Constructor
        public FileContentSqlite(IConnectionString connectionString)
        {
            bool completed = connectionString.Type.Equals(ConnectionStringType.SQLite);
            // A connection string of any type other than SQLite fails this check, with a message
            // naming both the actual and the expected type.
            Check.IsTrue(completed, $"value ({nameof(connectionString)}.{nameof(connectionString.Type)} = {connectionString.Type.ToString()}) is invalid - {ConnectionStringType.SQLite.ToString()} was expected");
            Content = connectionString;
        }
        #endregion
    }
}
