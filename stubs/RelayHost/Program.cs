// Stand-in for the relay host at TeamsClient.BaseUri that posts messages into Microsoft Teams,
// which can't be reached from here: it checks AppName and AppSecret and delivers by printing instead.
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using valmetra.Standard.Teams;

namespace RelayHost
{
    public class Relay
    {
        private class Delivery
        {
            public string TargetTeam { get; set; }
            public string TargetChannel { get; set; }
            public List<string> TargetIds { get; set; }
            public List<string> TargetEmails { get; set; }
            public string Text { get; set; }
            public List<Attachment> Attachments { get; set; }
        }

        public static WebApplication Create(string url, string appName, Guid appSecret, Action<string> deliver)
        {
            var app = WebApplication.Create();
            app.Urls.Add(url);
            app.MapPost("/api/api/WriteChannel", context => Write(context, appName, appSecret, deliver));
            app.MapPost("/api/api/WriteUser", context => Write(context, appName, appSecret, deliver));
            return app;
        }

        private static async Task Write(HttpContext context, string appName, Guid appSecret, Action<string> deliver)
        {
            if (context.Request.Headers["AppName"] != appName || !Guid.TryParse(context.Request.Headers["AppSecret"], out Guid secret) || secret != appSecret)
            {
                context.Response.StatusCode = 401;
                await context.Response.WriteAsync("AppName or AppSecret refused");
                return;
            }

            var delivery = JsonConvert.DeserializeObject<Delivery>(await new StreamReader(context.Request.Body).ReadToEndAsync());
            var recipients = new List<string>();
            if (!string.IsNullOrEmpty(delivery.TargetTeam) && !string.IsNullOrEmpty(delivery.TargetChannel))
                recipients.Add("channel " + delivery.TargetTeam + "/" + delivery.TargetChannel);
            recipients.AddRange((delivery.TargetIds ?? new List<string>()).Where(id => !string.IsNullOrEmpty(id)).Select(id => "user " + id));
            recipients.AddRange((delivery.TargetEmails ?? new List<string>()).Where(email => !string.IsNullOrEmpty(email)).Select(email => "email " + email));
            if (recipients.Count == 0)
            {
                context.Response.StatusCode = 400;
                await context.Response.WriteAsync("No team and channel, user id or e-mail to deliver to");
                return;
            }

            string attachments = string.Join("; ", (delivery.Attachments ?? new List<Attachment>()).Select(Describe));
            foreach (string recipient in recipients)
                deliver(recipient + ": " + delivery.Text + " [" + attachments + "]");
        }

        private static string Describe(Attachment attachment)
        {
            if (attachment.Type == AttachType.Image)
                return "Image " + attachment.Name + " " + attachment.ContentUrl;
            JObject card = JObject.Parse(attachment.JsonCard);
            return attachment.Type == AttachType.HeroCard ? "HeroCard " + card["title"] : "AdaptiveCard " + card["ContentType"];
        }

        public static void Main(string[] args)
        {
            Create(args[0], args[1], Guid.Parse(args[2]), Console.WriteLine).Run();
        }
    }
}
