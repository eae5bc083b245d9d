/*
 * One message attachment: images use Name and ContentUrl, and cards put their JSON text in
 * JsonCard.
 */
namespace valmetra.Standard.Teams
{
    public class Attachment
    {
        public AttachType Type { get; set; }
        public string JsonCard { get; set; }
        public string Name { get; set; }
        public string ContentUrl { get; set; }
        public string ThumbnailUrl { get; set; }
    }
}
