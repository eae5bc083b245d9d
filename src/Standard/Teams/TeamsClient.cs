/*
 * Posts Message objects as JSON to endpoints under BaseUri, addressed to a team channel, a user id
 * or a user email. Each path builds a POST through CreateAuthorizedPost, whether it is an instance
 * method using the stored ApiAccess or the static overload that takes one. It then wraps the
 * message in a private payload type, serializes it with Newtonsoft and sends it on one shared
 * HttpClient. A non-success status becomes an HttpRequestException whose message is the response
 * body.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace valmetra.Standard.Teams
{
    public class TeamsClient
    {
        /// <summary>
        /// One HttpClient is shared by every instance and call; credentials go on each request
        /// rather than on the client, so callers with different ApiAccess values can share it.
        /// </summary>
        private static HttpClient httpClient = new HttpClient();
        /// <summary>
        /// BaseUri is read on every send, so reassigning it redirects all clients at once; endpoint
        /// names such as /WriteChannel are appended directly to it.
        /// </summary>
        public static string BaseUri = "https://relay-host.example:3978/api/api";

        private ApiAccess access;
        /// <summary>
        /// access is stored without checks; a null one fails with a NullReferenceException on the
        /// first send, inside CreateAuthorizedPost.
        /// </summary>
        public TeamsClient(ApiAccess access)
        {
            this.access = access;
        }

        /// <summary>
        /// Instance methods only forward to the static overloads of the same name, passing the
        /// ApiAccess given to the constructor.
        /// </summary>
        public async Task SendMessageToChannel(Message msg, string teamId, string channelId)
        {
            await SendMessageToChannel(access, msg, teamId, channelId);
        }

        public async Task SendMessageToUserId(Message msg, string id)
        {
            await SendMessageToUserId(access, msg, id);
        }

        public async Task SendMessageToUserEmail(Message msg, string email)
        {
            await SendMessageToUserEmail(access, msg, email);
        }
        
        /// <summary>
        /// Request body for /WriteChannel; it shares the Message's attachment list rather than
        /// copying it.
        /// </summary>
        private class SendMessageChannel
        {
            public static SendMessageChannel FromMsg(Message msg, string teamId, string channelId)
            {
                return new SendMessageChannel()
                {
                    Attachments = msg.Attachments,
                    Text = msg.Text,
                    TargetChannel = channelId,
                    TargetTeam = teamId
                };
            }

            public string TargetChannel { get; set; }
            public string TargetTeam { get; set; }
            public string Text { get; set; }
            public List<Attachment> Attachments { get; set; }

        }

        /// <summary>
        /// Request body for /WriteUser: one of TargetIds or TargetEmails holds a single entry, and
        /// the other stays null.
        /// </summary>
        private class SendMessage
        {
            public static SendMessage FromMsgId(Message msg, string id)
            {
                return new SendMessage()
                {
                    Attachments = msg.Attachments,
                    Text = msg.Text,
                    TargetIds = new List<string>() { id }
                };
            }
            public static SendMessage FromMsgEmail(Message msg, string email)
            {
                return new SendMessage()
                {
                    Attachments = msg.Attachments,
                    Text = msg.Text,
                    TargetEmails = new List<string>() { email }
                };
            }

            public List<string> TargetIds { get; set; }
            public List<string> TargetEmails { get; set; }
            public string Text { get; set; }
            public List<Attachment> Attachments { get; set; }

        }

        public static async Task SendMessageToChannel(ApiAccess access, Message msg, string teamId, string channelId)
        {
            var request = CreateAuthorizedPost(access, BaseUri + "/WriteChannel");
            // The wrapper is serialized rather than the Message itself, so the body carries
            // TargetTeam and TargetChannel alongside Text and Attachments.
            request.Content = new StringContent(JsonConvert.SerializeObject(SendMessageChannel.FromMsg(msg, teamId, channelId)), Encoding.UTF8, "application/json");

            HttpResponseMessage result = await httpClient.SendAsync(request);
            // On a failure status the response body text becomes the exception message; on success
            // the response is not read at all.
            if (!result.IsSuccessStatusCode)
                throw new HttpRequestException(await result.Content.ReadAsStringAsync());
        }

        public static async Task SendMessageToUserId(ApiAccess access, Message msg, string id)
        {
            // This shares the /WriteUser endpoint with SendMessageToUserEmail; the two differ only
            // in which target list the body fills.
            var request = CreateAuthorizedPost(access, BaseUri + "/WriteUser");
            request.Content = new StringContent(JsonConvert.SerializeObject(SendMessage.FromMsgId(msg, id)), Encoding.UTF8, "application/json");

            HttpResponseMessage result = await httpClient.SendAsync(request);
            if (!result.IsSuccessStatusCode)
                throw new HttpRequestException(await result.Content.ReadAsStringAsync());
        }

        public static async Task SendMessageToUserEmail(ApiAccess access, Message msg, string email)
        {
            var request = CreateAuthorizedPost(access, BaseUri + "/WriteUser");
            request.Content = new StringContent(JsonConvert.SerializeObject(SendMessage.FromMsgEmail(msg, email)), Encoding.UTF8, "application/json");

            HttpResponseMessage result = await httpClient.SendAsync(request);
            if (!result.IsSuccessStatusCode)
                throw new HttpRequestException(await result.Content.ReadAsStringAsync());
        }

        /// <summary>
        /// Builds a POST carrying the credential as two custom headers, with the Guid written in
        /// its default form of 32 hex digits in hyphenated groups; callers attach the JSON content
        /// afterwards.
        /// </summary>
        public static HttpRequestMessage CreateAuthorizedPost(ApiAccess access, string uri)
        {
            var request = new HttpRequestMessage(HttpMethod.Post, uri);

            request.Headers.Add("AppName", access.AppName);
            request.Headers.Add("AppSecret", access.AppSecret.ToString());

            return request;
        }
    }
}
