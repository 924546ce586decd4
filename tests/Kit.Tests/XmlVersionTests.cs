/*
 * Tests a service that records a file type and numeric version in an XML document and upgrades it
 * by running registered update steps in version order. A shared service instance holds two steps
 * for one file type: 0→1 and 1→2. Documents are built from XML strings. The stored type and
 * version are read back through the service and a separate repository.
 */
using System.Xml;
using Kit.Helpers;
using Kit.Helpers.Config;
using Kit.Helpers.Repository.Xml;
using Kit.Helpers.Service;
using Microsoft.Extensions.DependencyInjection;

namespace Kit.Tests;

public class XmlVersionTests
{
    public const string FileType = "test_library";

    /// <summary>
    /// First step, 0→1: adds an empty Books element. AddHeader's use of SelectSingleNode with !
    /// relies on Books already existing.
    /// </summary>
    public class AddBooks : XmlVersionUpdateItem
    {
        public override string FileTypeKey => FileType;
        public override int OldVersion => 0;
        public override int NewVersion => 1;
        public override void Execute(XmlDocument document) => document.DocumentElement!.SetElementValue("Books", "");
    }

    public class AddHeader : XmlVersionUpdateItem
    {
        public override string FileTypeKey => FileType;
        public override int OldVersion => 1;
        public override int NewVersion => 2;
        public override void Execute(XmlDocument document) => document.DocumentElement!.SelectSingleNode("Books")!.SetElementValue("Header", "h");
    }

    /// <summary>
    /// The steps are listed with AddHeader first. Init must therefore apply them by version, not
    /// list order, or AddHeader would find no Books.
    /// </summary>
    private readonly XmlVersionService _service = new(new XmlFileVersionRepository(), new IXmlVersionUpdateItem[] { new AddHeader(), new AddBooks() });

    private static XmlDocument Document(string xml = "<Library/>")
    {
        var document = new XmlDocument();
        document.LoadXml(xml);
        return document;
    }

    /// <summary>
    /// Reads the stored record with a fresh repository. The ! assumes the document already has
    /// version info.
    /// </summary>
    private static long StoredVersion(XmlDocument document) => new XmlFileVersionRepository().Get(document)!.Version;

    [Fact]
    public void InitRunsEveryStepAndUpdateUpgradesAnOlderDocument()
    {
        var fresh = Document();
        _service.Init(fresh, FileType);
        Assert.Equal((FileType, 2L), (_service.GetFileType(fresh), StoredVersion(fresh)));
        Assert.Equal("h", fresh.DocumentElement!.GetValue("Books/Header"));

        // Version 1 already has Books, so only AddHeader should run. The repeated Update returns
        // false because the document is then at version 2.
        var old = Document($"<Library><FileVersion type=\"{FileType}\" version=\"1\"/><Books/></Library>");
        Assert.True(_service.Update(old));
        Assert.Equal(2, StoredVersion(old));
        Assert.False(_service.Update(old));
    }

    [Fact]
    public void SetFileTypeKeepsOrRewritesTheStoredType()
    {
        var document = Document();
        Assert.Null(_service.GetFileType(document));
        // With rewriteIfExist false, the second call leaves the existing "first"/3 record
        // unchanged.
        _service.SetFileType(document, "first", 3, rewriteIfExist: false);
        _service.SetFileType(document, "second", 5, rewriteIfExist: false);
        Assert.Equal(("first", 3L), (_service.GetFileType(document), StoredVersion(document)));
        _service.SetFileType(document, "second", 5, rewriteIfExist: true);
        Assert.Equal(("second", 5L), (_service.GetFileType(document), StoredVersion(document)));
    }

    [Fact]
    public void UpdateRejectsDocumentsWithoutAKnownType()
    {
        // Three failure cases, each matched by a message fragment: no FileVersion element, an
        // empty type, and a type with no registered steps.
        Assert.Contains("информация о версии", Assert.Throws<Exception>(() => _service.Update(Document())).Message);
        Assert.Contains("о типе файла", Assert.Throws<Exception>(() => _service.Update(Document("<Library><FileVersion type=\"\" version=\"0\"/></Library>"))).Message);
        Assert.Contains("методах обновления", Assert.Throws<Exception>(() => _service.Update(Document("<Library><FileVersion type=\"unknown\" version=\"0\"/></Library>"))).Message);
    }

    [Fact]
    public void AddModuleXmlVersionServiceRegistersTheServiceAndLoadedUpdateItems()
    {
        // AddHeader is never listed here, so the assertions expect the registration to find this
        // test's steps itself. They then upgrade the document from 0 to 2.
        using var provider = new ServiceCollection().AddModuleXmlVersionService().BuildServiceProvider();

        Assert.IsType<XmlFileVersionRepository>(provider.GetRequiredService<IXmlFileVersionRepository>());
        Assert.Contains(provider.GetServices<IXmlVersionUpdateItem>(), x => x is AddHeader);
        var document = Document($"<Library><FileVersion type=\"{FileType}\" version=\"0\"/></Library>");
        Assert.True(provider.GetRequiredService<IXmlVersionService>().Update(document));
        Assert.Equal(2, StoredVersion(document));
    }
}
