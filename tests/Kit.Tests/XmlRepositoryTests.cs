/*
 * Tests the XML entity repositories on a small Library document. The simple repository keeps Book
 * elements under a container path. The complex one keeps child elements under a root Book found by
 * guid, and the cached variants read through a per-request cache. Each subclass supplies only how
 * an entity is written to its node, through Write, and read back, through BookConverter. The
 * collection attribute keeps these tests from running alongside others that touch static web
 * state.
 */
using System.Xml;
using Kit.Helpers;
using Kit.Helpers.Repository.Converter;
using Kit.Helpers.Repository.Xml;
using Kit.Helpers.Repository.Xml.Exceptions;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;

namespace Kit.Tests;

[Collection("static web state")]
public class XmlRepositoryTests
{
    public class Book : XmlComplexClass<Guid, Guid, int>
    {
        public string Title { get; set; } = "";
    }

    public class BookFilter : XmlFilterComplex<Guid, Guid, int> { }

    private class BookConverter : IConverter<XmlNode, Book>
    {
        /// <summary>
        /// Reads the id from the guid attribute, the title from the Title child and RowVersion from
        /// the rowVersion attribute. A Book without Title gives an empty title, as the InsertToNode
        /// test expects.
        /// </summary>
        public Book Convert(XmlNode input) => new()
        {
            Id = input.GetValueAttributeGuid("guid"),
            Title = input.GetValue("Title"),
            RowVersion = input.GetValueAttributeInt32("rowVersion"),
        };
    }

    /// <summary>
    /// Writes the guid attribute and the Title element, and returns the single log from
    /// ModifyElement that the update tests read.
    /// </summary>
    private static IEnumerable<ItemLog> Write(XmlNode persistent, Book book)
    {
        persistent.SetAttributeValue("guid", book.Id.ToString());
        return new[] { persistent.ModifyElement(null!, "Title", book.Title) };
    }

    /// <summary>
    /// after names the sibling each insert follows, and null inserts at the start of the container.
    /// intermediate names an element placed between the container and the books.
    /// </summary>
    private class Books(string? after, string? intermediate = null) : EntityXmlPersistentSimpleRepository<Book, Guid, BookFilter, int>(after!, intermediate!, "Library/Books", "Book", new BookConverter())
    {
        protected override IEnumerable<ItemLog> SetPersistentFromEntity(XmlDocument db, XmlNode persistent, Book entity) => Write(persistent, entity);
    }

    /// <summary>
    /// The cached variants take no converter and convert through ConvertToEntity instead.
    /// </summary>
    private class CachedBooks() : EntityXmlPersistentSimpleRepositoryWithCache<Book, Guid, BookFilter, int>("Library/Books", "Book")
    {
        protected override Book ConvertToEntity(XmlNode persistent) => new BookConverter().Convert(persistent);
        protected override IEnumerable<ItemLog> SetPersistentFromEntity(XmlDocument db, XmlNode persistent, Book entity) => Write(persistent, entity);
    }

    /// <summary>
    /// path is relative to the root Book and may be "." for the Book itself. intermediate names an
    /// element under it that holds the chapters.
    /// </summary>
    private class Chapters(string? intermediate, string path) : EntityXmlPersistentComplexRepository<Book, Guid, Guid, BookFilter, int>(null!, intermediate!, path, "Chapter", new BookConverter())
    {
        protected override IEnumerable<ItemLog> SetPersistentFromEntity(XmlDocument db, XmlNode persistent, Book entity) => Write(persistent, entity);
    }

    private class CachedChapters() : EntityXmlPersistentComplexRepositoryWithCache<Book, Guid, Guid, BookFilter, int>("Chapters", "Chapter")
    {
        protected override Book ConvertToEntity(XmlNode persistent) => new BookConverter().Convert(persistent);
        protected override IEnumerable<ItemLog> SetPersistentFromEntity(XmlDocument db, XmlNode persistent, Book entity) => Write(persistent, entity);
    }

    /// <summary>
    /// The document stores this guid in upper case, and the complex repositories still find the
    /// root by it.
    /// </summary>
    private static readonly Guid RootId = Guid.Parse("aaaaaaaa-0000-0000-0000-000000000001");

    private static XmlDocument Library()
    {
        var document = new XmlDocument();
        // Books holds a Header element used as an insert anchor. The Book directly under Library
        // is the root for the complex repositories and starts without a Chapters element.
        document.LoadXml($"<Library guid=\"doc-1\"><Books><Header/></Books><Book guid=\"{RootId.ToString().ToUpper()}\"/></Library>");
        return document;
    }

    /// <summary>
    /// n is a single digit, so this builds valid ids only for n from 0 to 9.
    /// </summary>
    private static Book NewBook(string title, int n) => new() { Id = Guid.Parse($"00000000-0000-0000-0000-00000000000{n}"), Title = title, RootId = RootId, ContentId = 42 };

    [Fact]
    public void SimpleRepositoryInsertsReadsPagesUpdatesAndDeletes()
    {
        var db = Library();
        var books = new Books("Header");
        var first = NewBook("first", 1);
        // Each insert after Header lands directly behind it, so second ends up before first, and a
        // null anchor puts top at the very start. Select returns document order.
        books.Insert(db, first);
        books.Insert(db, NewBook("second", 2));
        new Books(null).Insert(db, NewBook("top", 3));

        Assert.Equal(new[] { "Book", "Header", "Book", "Book" }, db.SelectNodes("/Library/Books/*")!.Cast<XmlNode>().Select(x => x.Name));
        Assert.Equal(new[] { "top", "second", "first" }, books.Select(db, new BookFilter()).Select(x => x.Title));
        Assert.Equal("first", books.Get(db, first.Id).Title);
        Assert.True(books.Exists(db, first.Id));
        Assert.Equal(3, books.Count(db, new BookFilter()));
        // Page 2 of size 2 over three books holds only the third, while TotalRows still counts all
        // three.
        var page = books.SelectPage(db, new BookFilter(), 2, 2);
        Assert.Equal(3, page.TotalRows);
        Assert.Equal(new[] { "first" }, page.Select(x => x.Title));

        first.Title = "renamed";
        // Update returns the title log with old and new text, and the stored RowVersion becomes 1.
        var logs = books.Update(db, first).ToList();
        Assert.Equal((ItemLogTypes.Update, "first", "renamed"), (logs.Single().Type, logs.Single().ValueOld, logs.Single().ValueNew));
        Assert.Equal((1, "renamed"), (books.Get(db, first.Id).RowVersion, books.Get(db, first.Id).Title));

        // After Delete, Get returns null rather than throwing.
        books.Delete(db, first.Id);
        Assert.False(books.Exists(db, first.Id));
        Assert.Null(books.Get(db, first.Id));
    }

    [Fact]
    public void InsertToNodeWorksUnderAnyContainerNode()
    {
        var db = new XmlDocument();
        db.LoadXml("<Archive><Shelf><Library><Books><Book guid=\"x\"/></Books></Library></Shelf></Archive>");
        var shelf = db.SelectSingleNode("/Archive/Shelf")!;
        // InsertToNode and Select accept any node with Library/Books below it. With a null anchor
        // the new book goes first, and the existing Book with no Title reads as empty.
        new Books(null).InsertToNode(shelf, NewBook("archived", 5));

        Assert.Equal(new[] { "archived", "" }, new Books(null).Select(shelf, new BookFilter()).Select(x => x.Title));
    }

    [Fact]
    public void ComplexRepositoryFindsItsRootByGuidAndRaisesTheLog()
    {
        var db = Library();
        var chapters = new Chapters(null, "Chapters");
        var filter = new BookFilter { RootKey = RootId };
        // Without a Chapters element under the root Book, Select returns an empty result rather
        // than failing.
        Assert.Empty(chapters.Select(db, filter));

        db.SelectSingleNode("/Library/Book")!.SetElementValue("Chapters", "");
        var chapter = NewBook("one", 1);
        chapters.Insert(db, chapter);
        Assert.Equal("one", chapters.Select(db, filter).Single().Title);

        // With path "." and intermediate Volume, chapters go into a Volume element created
        // directly under the root Book.
        var volume = new Chapters("Volume", ".");
        volume.Insert(db, NewBook("in volume", 2));
        Assert.NotNull(db.SelectSingleNode("/Library/Book/Volume"));
        Assert.Equal("in volume", volume.Select(db, filter).Single().Title);

        var raised = new List<(object, IEnumerable<ItemLog>)>();
        // Each update raises OnLog with the entity's ContentId and its logs. The handler is
        // removed in finally because the event is static and would otherwise reach other tests.
        ItemLogEventManager.EventHandler handler = (contentId, items) => raised.Add((contentId, items));
        ItemLogEventManager.OnLog += handler;
        try
        {
            chapter.Title = "two";
            chapters.Update(db, chapter);
            // The stored version is 1 after the first update, so the entity is set to match it.
            // The title is unchanged, so the log type is None.
            chapter.RowVersion = 1;
            chapters.Update(db, chapter);
        }
        finally
        {
            ItemLogEventManager.OnLog -= handler;
        }
        Assert.Equal(2, raised.Count);
        Assert.Equal(42, raised[0].Item1);
        Assert.Equal(ItemLogTypes.Update, raised[0].Item2.Single().Type);
        Assert.Equal(ItemLogTypes.None, raised[1].Item2.Single().Type);
    }

    [Fact]
    public void UpdateRefusesAnEntityReadBeforeAnotherUpdate()
    {
        var db = Library();
        var books = new Books(null);
        var id = books.Insert(db, NewBook("first", 1));
        // Both copies carry the same RowVersion. Once fresh is saved the stored version moves on,
        // so saving stale throws RowVersionException and the stored title stays fresh.
        var stale = books.Get(db, id);
        var fresh = books.Get(db, id);
        fresh.Title = "fresh";
        books.Update(db, fresh);
        stale.Title = "stale";
        Assert.Throws<RowVersionException>(() => books.Update(db, stale));
        Assert.Equal((1, "fresh"), (books.Get(db, id).RowVersion, books.Get(db, id).Title));

        db.SelectSingleNode("/Library/Book")!.SetElementValue("Chapters", "");
        var chapters = new Chapters(null, "Chapters");
        var chapter = NewBook("one", 2);
        chapters.Insert(db, chapter);
        // Updating the same object twice is refused the second time unless its RowVersion is set
        // to the stored value.
        chapters.Update(db, chapter);
        Assert.Throws<RowVersionException>(() => chapters.Update(db, chapter));
    }

    [Fact]
    public void WithAnIntermediateElementWhatInsertPlacedIsFound()
    {
        var db = Library();
        // With intermediate Shelf, Get and Count still find the book placed inside Shelf.
        var books = new Books(null, "Shelf");
        var book = NewBook("shelved", 1);
        books.Insert(db, book);
        Assert.Equal("shelved", books.Get(db, book.Id).Title);
        Assert.Equal(1, books.Count(db, new BookFilter()));

        db.SelectSingleNode("/Library/Book")!.SetElementValue("Chapters", "");
        // Chapters end up at Chapters/Volume/Chapter under the root Book, and Get finds them by id
        // alone.
        var chapters = new Chapters("Volume", "Chapters");
        var chapter = NewBook("in volume", 2);
        chapters.Insert(db, chapter);
        Assert.NotNull(db.SelectSingleNode("/Library/Book/Chapters/Volume/Chapter"));
        Assert.Equal("in volume", chapters.Get(db, chapter.Id).Title);
        Assert.Equal("in volume", chapters.Select(db, new BookFilter { RootKey = RootId }).Single().Title);

        // An unknown root key, or a document without Books, yields an empty result and not an
        // exception.
        Assert.Empty(chapters.Select(db, new BookFilter { RootKey = Guid.NewGuid() }));
        var empty = new XmlDocument();
        empty.LoadXml("<Library/>");
        Assert.Empty(books.Select(empty, new BookFilter()));
    }

    [Fact]
    public void WithCacheRepositoriesServeASecondGetFromTheRequestCache()
    {
        // HttpContextCore is pointed at a fake request context so the cache has a request to live
        // in. finally switches it back to non-web mode because the setting is static.
        var accessor = new HttpContextAccessor { HttpContext = new DefaultHttpContext() };
        HttpContextCore.Configure(new ServiceCollection().AddSingleton<IHttpContextAccessor>(accessor).BuildServiceProvider());
        try
        {
            var db = Library();
            var cached = new CachedBooks();
            var book = NewBook("cached", 1);
            cached.Insert(db, book);
            // The title is edited in the XML right after insert, and the first Get sees the edit,
            // so the inserted entity is not served from the cache. From that Get on, later edits
            // stay hidden until a new HttpContext starts a fresh request cache.
            db.SelectSingleNode("/Library/Books/Book")!.SetElementValue("Title", "changed");

            Assert.Equal("changed", cached.Get(db, book.Id).Title);
            Assert.Equal("changed", cached.Get(db, book.Id, new BookFilter()).Title);
            db.SelectSingleNode("/Library/Books/Book")!.SetElementValue("Title", "changed again");
            Assert.Equal("changed", cached.Get(db, book.Id).Title);
            Assert.Equal("changed", cached.Get(db, book.Id, new BookFilter()).Title);

            accessor.HttpContext = new DefaultHttpContext();
            Assert.Equal("changed again", cached.Get(db, book.Id, new BookFilter()).Title);

            db.SelectSingleNode("/Library/Book")!.SetElementValue("Chapters", "");
            var chapters = new CachedChapters();
            chapters.Insert(db, NewBook("chapter", 2));
            // Unlike the simple repository, the second Get here returns the edit made in between.
            Assert.Equal("chapter", chapters.Get(db, NewBook("", 2).Id).Title);
            db.SelectSingleNode("//Chapter")!.SetElementValue("Title", "edited");
            Assert.Equal("edited", chapters.Get(db, NewBook("", 2).Id).Title);
        }
        finally
        {
            HttpContextCore.ConfigureNotWebApp();
        }
    }

    [Fact]
    public void RowVersionRepositoryIncrements()
    {
        var db = new XmlDocument();
        db.LoadXml("<Item RowVersion=\"4\"/>");
        var repository = new RowVersionRepository();
        // Reads the RowVersion attribute, adds one, writes it back and returns it. A node without
        // the attribute counts from 0 and gets 1.
        Assert.Equal(5, repository.IncreaseRowVersion(db.DocumentElement!));
        Assert.Equal("5", db.DocumentElement!.GetValueAttribute("RowVersion"));
        Assert.Equal(1, repository.IncreaseRowVersion(new XmlDocument().CreateElement("New")));
    }
}
