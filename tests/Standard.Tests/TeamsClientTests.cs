/*
 * Tests TeamsClient against an in-process Relay that records each delivery line in a list instead
 * of posting it. xUnit builds a new instance for each test, so InitializeAsync starts a fresh
 * relay on a free port and points the static BaseUri at it, and DisposeAsync stops that relay.
 * Each test then compares the exact lines recorded, or, for a wrong secret, checks the exception
 * and that nothing was recorded.
 */
using Microsoft.AspNetCore.Builder;
using RelayHost;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using valmetra.Standard.Teams;
using Xunit;

namespace valmetra.Standard.Tests
{
    public class TeamsClientTests : IAsyncLifetime
    {
        /// <summary>
        /// Static, so every instance's relay and access share one secret. It is random for each
        /// run.
        /// </summary>
        private static Guid secret = Guid.NewGuid();
        private ApiAccess access = new ApiAccess { AppName = "tests", AppSecret = secret };
        private List<string> deliveries = new List<string>();
        private WebApplication relay;

        public async Task InitializeAsync()
        {
            // Port 0 lets the OS choose a free port. Passing deliveries.Add makes each delivered
            // line land in this test's own list.
            relay = Relay.Create("http://127.0.0.1:0", "tests", secret, deliveries.Add);
            await relay.StartAsync();
            // Urls is read after StartAsync so that it holds the bound address. The relay's routes
            // begin with /api/api, so BaseUri carries that prefix.
            TeamsClient.BaseUri = relay.Urls.First() + "/api/api";
        }

        public async Task DisposeAsync()
        {
            await relay.DisposeAsync();
        }

        [Fact]
        public async Task SendsTextAndAttachmentsToChannel()
        {
            var msg = new Message { Text = "Build done" };
            msg.AddImage("https://img.example/chart.png", "chart");
            msg.AddHeroCard(@"{""title"":""Release 4.2""}");
            msg.AddAdaptiveCard(@"{""type"":""AdaptiveCard"",""version"":""1.4""}");

            await new TeamsClient(access).SendMessageToChannel(msg, "team1", "general");

            // The relay builds the AdaptiveCard part from a ContentType key in the attachment's
            // JsonCard, and the string passed to AddAdaptiveCard above has no such key.
            Assert.Equal(new[] { "channel team1/general: Build done [Image chart https://img.example/chart.png; HeroCard Release 4.2; AdaptiveCard application/vnd.microsoft.card.adaptive]" }, deliveries);
        }

        [Fact]
        public async Task SendsToUserId()
        {
            // This uses the static overload, which takes the access directly and needs no client
            // instance.
            await TeamsClient.SendMessageToUserId(access, new Message { Text = "Hi" }, "29:1abc");

            // With no attachments, the relay joins an empty list, which leaves empty brackets.
            Assert.Equal(new[] { "user 29:1abc: Hi []" }, deliveries);
        }

        [Fact]
        public async Task SendsToUserEmail()
        {
            await new TeamsClient(access).SendMessageToUserEmail(new Message { Text = "Hi" }, "ann@valmetra.example");

            Assert.Equal(new[] { "email ann@valmetra.example: Hi []" }, deliveries);
        }

        [Fact]
        public async Task RefusalComesBackAsHttpRequestException()
        {
            var wrong = new ApiAccess { AppName = "tests", AppSecret = Guid.NewGuid() };

            // The relay answers a wrong secret with status 401 and a text body. The test expects
            // that body to become the exception's Message.
            var error = await Assert.ThrowsAsync<HttpRequestException>(() => new TeamsClient(wrong).SendMessageToChannel(new Message { Text = "Hi" }, "team1", "general"));

            Assert.Equal("AppName or AppSecret refused", error.Message);
            // The credential check returns before the body is read, so nothing is delivered.
            Assert.Empty(deliveries);
        }
    }
}
