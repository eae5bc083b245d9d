/*
 * Attachment kinds that the Message Add methods assign to attachments.
 */
namespace valmetra.Standard.Teams
{
    public enum AttachType
    {
        AdaptiveCard,
        HeroCard,
        Image
    }
}
