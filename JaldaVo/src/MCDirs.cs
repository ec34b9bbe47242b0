/*
 * Data-contract types: MCDirs maps the JSON keys ID, Render and SLID onto differently named
 * properties, and Root holds one string, d.
 */
using System.Runtime.Serialization;
namespace JaldaVo
{
    [DataContract]
    public class MCDirs
    {
        [DataMember(Name = "ID")]
        public long ID { get; set; }
        [DataMember(Name = "Render")]
        public string RenderOptions { get; set; }
        [DataMember(Name = "SLID")]
        public long SLDirID { get; set; }
    }

    public class Root
    {
        public string d { get; set; }
    }
}
