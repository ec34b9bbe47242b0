/*
 * Plain holder tying one SL entry (GUID, numeric ID, name) to its MC IDs, along with its XML, JSON
 * and a mediacentercaller reference. Remove and Appended start false.
 */
using System.Xml.Linq;
using System.Xml;

namespace JaldaVo
{
    public class  SLGuidMCIDs
    {
        public SLGuidMCIDs()
        {
            Appended = false;
            Remove = false;
        }
        public string SLGuid { get; set; }
        public string MCIds { get; set; }
        public long SLId { get; set; }
        public string Name { get; set; }
        public XmlNodeList xmlMCLst { get; set; }
        public XmlNode xmlNode { get; set; }
        public XElement xElem { get; set; }
        public string json { get; set; }
        public mediacentercaller ctrl { get; set; }
        public bool Remove { get; set; }
        public bool Appended { get; set; }
    }

}
