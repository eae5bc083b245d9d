/*
 * Builds an outgoing chat message from text plus a list of attachments filled by the Add methods.
 * TeamsClient later places that same list, by reference, into its request bodies.
 */
using System.Collections.Generic;

namespace valmetra.Standard.Teams
{
    public class Message
    {
        public Message()
        {
            Attachments = new List<Attachment>();
        }

        public string Text { get; set; }

        public List<Attachment> Attachments { get; set; }

        public void AddImage(string imgUriOrBase64File, string alternativeName)
        {
            // Attachments has a public setter, so it may have been set to null; each Add method
            // recreates the list before appending.
            if (Attachments == null)
                Attachments = new List<Attachment>();
            Attachments.Add(new Attachment()
            {
                ContentUrl = imgUriOrBase64File,
                Type = AttachType.Image,
                Name = alternativeName
            });
        }
        
        public void AddHeroCard(string heroCardAsJson)
        {
            if (Attachments == null)
                Attachments = new List<Attachment>();
            Attachments.Add(new Attachment()
            {
                Type = AttachType.HeroCard,
                JsonCard = heroCardAsJson
            });
        }

        public void AddAdaptiveCard(string adaptiveCardAsJson)
        {
            if (Attachments == null)
                Attachments = new List<Attachment>();
            // The card JSON is spliced in as raw text without parsing, so a card
            // {"type":"AdaptiveCard"} becomes
            // {"ContentType":"application/vnd.microsoft.card.adaptive","Content":{"type":"AdaptiveCard"}
            // }; hero cards, by contrast, are stored unwrapped.
            string wrapped = @"{""ContentType"":""application/vnd.microsoft.card.adaptive"",""Content"":" + adaptiveCardAsJson + " }";
            Attachments.Add(new Attachment()
            {
                Type = AttachType.AdaptiveCard,
                JsonCard = wrapped
            });
        }
    }
}
