/*
 * Key and repository contracts for XML documents stored by content key. The repository can build a
 * default document, read one by key, create one with an option to skip an existing document,
 * update one, and read a row version from a loaded document. The create call returns a bool, while
 * update returns nothing.
 */
using System.Xml;

namespace Kit.Helpers.Repository.Xml;

public interface IContentXmlKey<TKey>
{
    TKey GetContentKey { get; }
}

/// <summary>
/// Репозиторий документов.
/// </summary>
public interface IContentXml<TContentKey>
{
    #region Documents

    XmlDocument CreateDefault();

    /// <summary>
    /// Получить XML-документ.
    /// </summary>
    XmlDocument GetContentData(TContentKey key);


    /// <summary>
    /// Создать XML-документ.
    /// </summary>
    /// <param name="key">Тип документа</param>
    /// <param name="document">Документ</param>
    /// <param name="skipIfExists">Не создавать документ, если он существует?</param>
    bool CreateContentData(TContentKey key, XmlDocument document, bool skipIfExists = true);

    /// <summary>
    /// Обновить XML-документ.
    /// </summary>
    /// <param name="key">Тип документа</param>
    void UpdateContentData(TContentKey key, XmlDocument document);

    int GetRowVersion(XmlDocument document);

    #endregion Documents
}
