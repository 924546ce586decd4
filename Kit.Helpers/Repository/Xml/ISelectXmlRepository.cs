/*
 * Selection contracts: a root-key marker, XML selectors over a loaded document with counting and
 * paging, and a storage-agnostic selector with the same shape. The paged XML selector returns an
 * IEnumerableWithPage that carries page metadata. The other selectors take a page and size and
 * return a plain sequence.
 */
using System.Xml;
using Kit.Helpers.Extension;

namespace Kit.Helpers.Repository.Xml;

/// <summary>
/// Единство для всех типов репозиториев, которые должны иметь доступ к корневому элементу XML-документа.
/// </summary>
public interface IRootXmlKey<TKey>
{
    TKey RootId { get; }
}




/// <summary>
/// Репозиторий, хранящий документы т. типов в XML.
/// </summary>
public interface ISelectXmlRepository<TEntity, in TFilter>
{
    IEnumerable<TEntity> Select(XmlDocument db, TFilter filter);
    int Count(XmlDocument db, TFilter filter);
    IEnumerable<TEntity> Select(XmlDocument db, TFilter filter, int page, int sizepage);
}

/// <summary>
/// Репозиторий, хранящий документы т. типов в XML.
/// </summary>
public interface ISelectPageXmlRepository<TEntity, in TFilter, TContextKey>
{
    IEnumerable<TEntity> Select(XmlDocument db, TFilter filter);
    /// <summary>
    /// This overload lets selection run within a subtree; because an XmlDocument is an XmlNode, it
    /// can also accept a whole document.
    /// </summary>
    IEnumerable<TEntity> Select(XmlNode node, TFilter filter);
    int Count(XmlDocument db, TFilter filter);
    IEnumerableWithPage<TEntity> SelectPage(XmlDocument db, TFilter filter, int pageNo, int pageSize);
}


/// <summary>
/// Репозиторий, хранящий документы т. типов в XML.
/// </summary>
/// <typeparam name="TEntity">Тип сущности.</typeparam>
/// <typeparam name="TFilter"></typeparam>
public interface ISelectRepository<TEntity, in TFilter>
{
    IEnumerable<TEntity> Select(TFilter filter);
    int Count(TFilter filter);
    IEnumerable<TEntity> Select(TFilter filter, int page, int sizepage);
}
