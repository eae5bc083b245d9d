/*
 * Sends one message, made of the command-line text plus an image, a hero card and an adaptive
 * card, through the relay at the given base URI to a channel, then to a user id, then to an e-mail
 * address. It prints a line after each send, and returns 1 as soon as a send throws
 * HttpRequestException or 0 when all three succeed.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using valmetra.Standard.Teams;

namespace Example
{
    public class Program
    {
        // dotnet run --project example -- <baseUri> <appName> <appSecret> <teamId> <channelId> <userId> <email> <text>
        public static async Task<int> Main(string[] args)
        {
            // BaseUri is set on the type rather than on the client, so it applies to every
            // TeamsClient in the process.
            TeamsClient.BaseUri = args[0];
            // Guid.Parse throws FormatException when the secret argument is not a GUID, and the
            // catch below does not handle that exception.
            var client = new TeamsClient(new ApiAccess { AppName = args[1], AppSecret = Guid.Parse(args[2]) });

            var msg = new Message { Text = args[7] };
            msg.AddImage("https://www.example.com/chart.png", "chart");
            msg.AddHeroCard(@"{""title"":""Weekly report"",""text"":""Sent from the example""}");
            msg.AddAdaptiveCard(@"{""type"":""AdaptiveCard"",""version"":""1.4"",""body"":[{""type"":""TextBlock"",""text"":""Hello""}]}");

            try
            {
                // The same Message goes to all three targets in turn, so a refusal at the channel
                // send skips the user-id and e-mail sends.
                await client.SendMessageToChannel(msg, args[3], args[4]);
                Console.WriteLine("Sent to channel " + args[3] + "/" + args[4]);
                await client.SendMessageToUserId(msg, args[5]);
                Console.WriteLine("Sent to user " + args[5]);
                await client.SendMessageToUserEmail(msg, args[6]);
                Console.WriteLine("Sent to " + args[6]);
            }
            catch (HttpRequestException e)
            {
                Console.WriteLine("The relay refused: " + e.Message);
                return 1;
            }
            return 0;
        }
    }
}
