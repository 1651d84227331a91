using System.IO;
using System.Xml;
using TELTATRO.CoreKit;

namespace TELTATRO.XmlKit
{
  public enum KnownXmlFileType { Unknown, Xhtml, Xml }

  public static class XmlDocumentWrapper
  {
    /// <summary>Xhtml for a document with an html root, Xml for another document, Unknown when it does not parse.</summary>
    public static KnownXmlFileType GetFileType(IUrl url)
    {
      var settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore, XmlResolver = null };
      try
      {
        using (Stream stream = FileSystem.Shared.OpenFile(url))
        using (XmlReader reader = XmlReader.Create(stream, settings))
        {
          var doc = new XmlDocument { XmlResolver = null };
          doc.Load(reader);
          return doc.DocumentElement.LocalName == "html" ? KnownXmlFileType.Xhtml : KnownXmlFileType.Xml;
        }
      }
      catch (XmlException)
      {
        return KnownXmlFileType.Unknown;
      }
    }
  }
}
