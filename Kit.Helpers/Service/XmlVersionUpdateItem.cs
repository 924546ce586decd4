using Kit.Helpers.Repository.Xml;
using System.Xml;

namespace Kit.Helpers.Service
{
    /// <summary>
    /// Описывает информацию об обновлении 
    /// </summary>
    public abstract class XmlVersionUpdateItem : IXmlVersionUpdateItem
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
        /// <param name="document"></param>
        public abstract void Execute(XmlDocument document);
    }
}
