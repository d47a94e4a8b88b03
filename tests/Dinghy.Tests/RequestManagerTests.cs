/*
 * Calls RequestManager directly against the fixture's server for one household's profile URI. A
 * missing profile comes back as a NotFound result with a custom code and a message rather than as
 * an exception. A failed answer is not kept in the cache, while a successful one is served again
 * when the third argument is true. A refused connection surfaces as HttpRequestException.
 */
using System.Net;
using Dinghy.Common;
using Dinghy.Models;
using Newtonsoft.Json;
using Xunit;

namespace Dinghy.Tests
{
    [Collection("app")]
    public class RequestManagerTests
    {
        private readonly ServerFixture _server;

        public RequestManagerTests(ServerFixture server) => _server = server;

        [Fact]
        public async Task FailedAnswerIsNotCachedAndCachedAnswerIsReused()
        {
            var uri = new Uri($"{_server.Api}/v2/profile?householdId=510204");
            // The first cached read finds no profile; the test expects custom code "456" together
            // with a non-empty message.
            var missing = await RequestManager.Get<UserProfile>(uri, null, true);
            Assert.Equal(HttpStatusCode.NotFound, missing.StatusCode);
            Assert.Equal("456", missing.CustomStatusCode);
            Assert.False(string.IsNullOrEmpty(missing.Message));

            var first = new UserProfile { houseType = HousingTypeEnum.House, numberOfResidents = 2, heating = new HeatingOptions() };
            Assert.Equal(HttpStatusCode.OK, (await RequestManager.Put<UserProfile>(uri, JsonConvert.SerializeObject(first), null)).StatusCode);
            // This read asks for the cache again but gets the saved profile, so the earlier
            // NotFound was not cached.
            var saved = await RequestManager.Get<UserProfile>(uri, null, true);
            Assert.Equal(HttpStatusCode.OK, saved.StatusCode);
            Assert.Equal(2, saved.Data.numberOfResidents);

            first.numberOfResidents = 4;
            await RequestManager.Put<UserProfile>(uri, JsonConvert.SerializeObject(first), null);
            // After the second PUT, the cached read still returns 2 while the uncached read
            // returns the new 4.
            Assert.Equal(2, (await RequestManager.Get<UserProfile>(uri, null, true)).Data.numberOfResidents);
            Assert.Equal(4, (await RequestManager.Get<UserProfile>(uri, null, false)).Data.numberOfResidents);
        }

        [Fact]
        public async Task ConnectionFailureThrowsHttpRequestException()
        {
            // Nothing listens on port 9 on loopback, so the connection is refused before any HTTP
            // exchange.
            await Assert.ThrowsAsync<HttpRequestException>(() =>
                RequestManager.Get<UserProfile>(new Uri("http://127.0.0.1:9/api/v2/profile"), null, false));
        }
    }
}
