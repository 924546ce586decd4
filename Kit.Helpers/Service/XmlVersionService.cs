/*
 * Stores one type key and version inside an XML document and upgrades the document by chaining
 * update steps registered per type. Update reads the stored info and rejects documents that lack
 * it, lack a type, or have a type with no steps. ModifyFile then runs the step whose OldVersion
 * equals the current version, saves its NewVersion in the document and repeats until no step
 * matches. Init runs the same chain from version 0 for a given type, while GetFileType and
 * SetFileType read or write the stored info directly.
 */
using Kit.Helpers.Repository;
using Kit.Helpers.Repository.Xml;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace Kit.Helpers.Service
{
    public class XmlVersionService : IXmlVersionService
    {
        private IXmlFileVersionRepository _fileVersionRepository;
        private IDictionary<string, List<IXmlVersionUpdateItem>> _updateItems;

        public XmlVersionService(IXmlFileVersionRepository fileVersionRepository, IEnumerable<IXmlVersionUpdateItem> updateItems)
        {
            _fileVersionRepository = fileVersionRepository;
            // Steps with a null FileTypeKey land under the empty-string key, and a null collection
            // leaves the map empty.
            _updateItems = updateItems?.GroupBy(x => x.FileTypeKey ?? string.Empty).ToDictionary(x => x.Key, x => x.ToList()) ?? new Dictionary<string, List<IXmlVersionUpdateItem>>();
        }

        /// <summary>
        /// Прочитать тип файла существующего в файле
        /// </summary>
        /// <param name="document">Документ, в котором расположена информация о типе файла</param>
        /// <returns>Тип файла</returns>
        public string GetFileType(XmlDocument document)
        {
            // Yields null when the repository returns no info.
            return _fileVersionRepository.Get(document)?.Type;
        }

        
        /// <summary>
        /// Установить тип файла
        /// </summary>
        /// <param name="document">Документ, в котором будет установлен тип</param>
        /// <param name="fileTypeKey">Тип файла</param>
        /// <param name="version">Версия</param>
        /// <param name="rewriteIfExist">Перезаписывать тип файла, если он уже существует в файле</param>
        public void SetFileType(XmlDocument document, string fileTypeKey, int version = 0, bool rewriteIfExist = false)
        {
            var info = _fileVersionRepository.Get(document);
            // Example: SetFileType(doc, "a", 3) on a document already typed "b" keeps "b" and its
            // version, as the interface's default false does; with true it writes "a" at version 3.
            if (rewriteIfExist || info == null)
            {
                _fileVersionRepository.Set(document, new XmlFileVersionInfo { Type = fileTypeKey, Version = version });
            }
        }


        /// <summary>
        /// Обновление Xml файла
        /// </summary>
        /// <param name="document"></param>
        private bool ModifyFile(XmlDocument document, XmlFileVersionInfo fileVersionInfo)
        {
            // A type with no registered steps finds no list, and nothing is done; Update rules
            // that case out beforehand with an exception, Init does not.
            var items = _updateItems.GetByKey(fileVersionInfo.Type);
            if(items.IsNullOrEmpty()) return false;

            var fileVersionInfoIter = fileVersionInfo;
            IXmlVersionUpdateItem item = null;
            bool resultOk = false;
            do
            {
                // Example: steps 0→1 and 1→2 starting at 0 both run and version 2 is stored; the
                // result is false only when no step starts at the initial version.
                item = items.FirstOrDefault(x => x.OldVersion == fileVersionInfoIter.Version);
                if (item != null)
                {
                    item.Execute(document);
                    fileVersionInfoIter = new XmlFileVersionInfo { Type = fileVersionInfo.Type, Version = item.NewVersion };
                    _fileVersionRepository.Set(document, fileVersionInfoIter);
                    resultOk = true;
                }
            }
            while (item != null);
            return resultOk;
        }

        /// <summary>
        /// Сделать инициалиацию файла
        /// </summary>
        /// <param name="document"></param>
        /// <param name="fileTypeKey"></param>
        public void Init(XmlDocument document, string fileTypeKey)
        {
            // Starts at version 0 whatever the document already holds, so every step of the type
            // runs; the result flag is dropped.
            ModifyFile(document, new XmlFileVersionInfo { Type = fileTypeKey, Version = 0 });
        }

        /// <summary>
        /// Обновление Xml файла
        /// </summary>
        /// <param name="document"></param>
        public bool Update(XmlDocument document)
        {
            var fileVersionInfo = _fileVersionRepository.Get(document);
            if (fileVersionInfo == null) throw new Exception("В файле не указана информация о версии");
            if (string.IsNullOrWhiteSpace(fileVersionInfo.Type)) throw new Exception("В версии файла не указана информация о типе файла");
            if (!_updateItems.ContainsKey(fileVersionInfo.Type)) throw new Exception("В системе отсутствует информация о методах обновления версии файла указанного типа");

            return ModifyFile(document, fileVersionInfo);
        }
    }
}
