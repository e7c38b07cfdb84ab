using System.Xml;

namespace Zenmetor.ContractKiller3
{
    public static class XmlUtils
    {
        /// <summary>
        /// Reads the XML file at the path into a document.
        /// </summary>
        public static XmlDocument Load(string filename)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(filename);
            return doc;
        }
    }
}
