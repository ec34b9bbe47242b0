/*
 * Holds one image variable record: two long IDs and three string properties.
 */
namespace JaldaVo
{
    class ImageVariable
    {
        public long ImageId { get; set; }
        public long VarId { get; set; }
        public string Cont { get; set; }
        public string Modified { get; set; }
        public string Name { get; set; }
    }
}
