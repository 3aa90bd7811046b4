/*
 * Drives the plan routes over HTTP through an in-process server and checks the raw JSON text, so
 * the member order and the enum writing of each response are part of what is tested. The /AG/ and
 * /V3/ prefixes are used side by side for the same calls. Plans persist in BackupServer from one
 * test to the next, so each test looks only for the ids and names it created.
 */
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using GALLANIX.WebServer.Stubs;
using Microsoft.AspNetCore.Mvc.Testing;
using Xunit;
using ApiMsg = CVXmlApiMsg;

namespace GALLANIX.WebServer.Tests
{
    /// <summary>
    /// The plan jobs through HTTP. The stand-in is shared by every test, so each test asserts on
    /// the plans that it made itself.
    /// </summary>
    public class PlanTests : IClassFixture<WebApplicationFactory<Program>>
    {
        private readonly HttpClient client;

        public PlanTests(WebApplicationFactory<Program> factory)
        {
            client = factory.CreateClient();
        }

        /// <summary>
        /// Returns the status and the body without throwing on an error status, unlike
        /// GetStringAsync, so tests can assert on 400 and 500 answers.
        /// </summary>
        private async Task<(HttpStatusCode status, string body)> Send(HttpMethod method, string url, object body = null)
        {
            HttpResponseMessage response = await client.SendAsync(new HttpRequestMessage(method, url) { Content = JsonContent.Create(body) });
            return (response.StatusCode, await response.Content.ReadAsStringAsync());
        }

        private static object Plan(string name, int rpoInMinutes, params string[] destinations)
        {
            // The same anonymous body serves plan creation and destination adding; a request type
            // without planName or rpoInMinutes ignores those members. Every destination gets
            // retentionPeriodDays 30.
            return new { planName = name, rpoInMinutes, backupDestinations = destinations.Select(dest => new { backupDestinationName = dest, retentionPeriodDays = 30 }) };
        }

        private async Task<int> NewPlan(string name, int rpoInMinutes, params string[] destinations)
        {
            HttpResponseMessage response = await client.PostAsJsonAsync("/V3/ServerPlan", Plan(name, rpoInMinutes, destinations));
            return (await response.Content.ReadFromJsonAsync<CVModels.PlanResp>()).plan.id;
        }

        private async Task<int> FirstDestination(int planId)
        {
            // Index 0 is the oldest destination left, since destinations are appended in order.
            return (await client.GetFromJsonAsync<CVModels.PlanBackupDestinations>($"/V3/ServerPlan/{planId}/BackupDestinations")).backupDestinations[0].backupDestinationId;
        }

        [Fact]
        public async Task CreateAnswersTheNewPlanAndRefusesOneWithoutName()
        {
            var created = await Send(HttpMethod.Post, "/AG/ServerPlan", Plan("created", 60));
            var unnamed = await Send(HttpMethod.Post, "/AG/ServerPlan", Plan(null, 60));

            // The response's own plan member comes before the inherited errorCode, and the id is
            // at least 1 because the counter starts at 0 and is incremented before use.
            Assert.Matches("^{\"plan\":{\"id\":[1-9][0-9]*,\"name\":\"created\"},\"errorCode\":0,", created.body);
            Assert.Equal(HttpStatusCode.BadRequest, unnamed.status);
            // An empty destination list passes [Required], so only the null planName is named.
            Assert.Contains("[planName]", unnamed.body);
        }

        [Fact]
        public async Task PlanIdsListsThePlans()
        {
            int planId = await NewPlan("listed", 60);

            Assert.Contains($"{{\"id\":{planId},\"name\":\"listed\"}}", await client.GetStringAsync("/V3/PlanIds"));
        }

        [Fact]
        public async Task DetailsShowWhatWasSent()
        {
            int planId = await NewPlan("detailed", 45, "disk");

            // StartsWith is used because errorCode and errorMessage follow the destinations.
            Assert.StartsWith($"{{\"plan\":{{\"id\":{planId},\"name\":\"detailed\"}},\"rpoInMinutes\":45,\"backupDestinations\":[{{\"backupDestinationId\":{await FirstDestination(planId)},\"backupDestinationName\":\"disk\",\"retentionPeriodDays\":30}}],",
                await client.GetStringAsync($"/AG/ServerPlan/{planId}"));
        }

        [Fact]
        public async Task UpdateChangesOnlyTheMembersGiven()
        {
            int planId = await NewPlan("old-name", 45);

            await client.PutAsJsonAsync($"/V3/ServerPlan/{planId}", new { newName = "new-name" });

            // rpoInMinutes still being 45 shows that the omitted member, null in UpdateServerPlan,
            // left the stored value alone.
            Assert.Contains("\"name\":\"new-name\"},\"rpoInMinutes\":45,", await client.GetStringAsync($"/V3/ServerPlan/{planId}"));
        }

        [Fact]
        public async Task DeleteRemovesThePlanAndASecondDeleteAnswers500()
        {
            int planId = await NewPlan("deleted", 60);

            var first = await Send(HttpMethod.Delete, $"/AG/ServerPlan/{planId}");
            var second = await Send(HttpMethod.Delete, $"/V3/ServerPlan/{planId}");

            // A successful delete's body holds only the two GenericResp members, with their
            // defaults.
            Assert.Equal((HttpStatusCode.OK, "{\"errorCode\":0,\"errorMessage\":null}"), first);
            // Once the plan is gone, OnPlan reports 404 in the body, and the test expects status
            // 500 for that answer.
            Assert.Equal(HttpStatusCode.InternalServerError, second.status);
            Assert.Contains("\"errorCode\":404,", second.body);
        }

        [Fact]
        public async Task SummaryShowsThePlansAndQueryParametersFilter()
        {
            int oneCopy = await NewPlan("one-copy", 90, "disk");
            int twoCopies = await NewPlan("two-copies", 59, "disk", "tape");

            string summaries = await client.GetStringAsync("/AG/Plan/Summary");
            // numCopies=2 becomes a propsCache entry, which GetPlansList compares as text with
            // each summary's numCopies, set from the destination count.
            string filtered = await client.GetStringAsync("/V3/Plan/Summary?numCopies=2");

            // The test expects whole hours, truncated: 90 minutes gives RPOHours 1 and 59 gives 0.
            // planType stays the number 131074 because no CVModels.PlanType member has that value.
            Assert.Contains($"{oneCopy},\"name\":\"one-copy\"}},\"planType\":131074,\"associatedEntities\":0,\"RPOHours\":1,\"numberOfCopies\":1,\"status\":\"Succeeded\"}}", summaries);
            Assert.Contains("\"two-copies\"},\"planType\":131074,\"associatedEntities\":0,\"RPOHours\":0,\"numberOfCopies\":2,", summaries);
            Assert.DoesNotContain($"\"id\":{oneCopy},", filtered);
            Assert.Contains($"\"id\":{twoCopies},", filtered);
        }

        [Fact]
        public async Task SummaryMapsTheSubtypeToAPlanTypeByName()
        {
            // The id comes from the same counter, so it cannot collide with a plan the server
            // made, and the list is locked as BackupServer requires.
            int planId = BackupServer.NextId();
            lock (BackupServer.plans)
            {
                BackupServer.plans.Add(new StoredPlan { summary = new ApiMsg.PlanSummary { plan = new CVEntitiesMsg.PlanEntity { planId = planId, planName = "mapped" }, subtype = ApiMsg.PlanSubtype.kVMwareVirtualServerProtection } });
            }

            // The test expects kVMwareVirtualServerProtection to show as kVirtualServerPlan,
            // written by name because that member exists.
            Assert.Contains($"{planId},\"name\":\"mapped\"}},\"planType\":\"kVirtualServerPlan\",", await client.GetStringAsync("/V3/Plan/Summary"));
        }

        [Fact]
        public async Task BackupDestinationsAreListedAndAMissingPlanAnswersAnError()
        {
            int planId = await NewPlan("with-destination", 60, "disk");

            Assert.Matches("^{\"backupDestinations\":\\[{\"backupDestinationId\":[0-9]+,\"backupDestinationName\":\"disk\",\"retentionPeriodDays\":30}\\],\"errorCode\":0,",
                await client.GetStringAsync($"/AG/ServerPlan/{planId}/BackupDestinations"));
            // No plan has id 0, since the first NextId is 1; GetStringAsync throws on an error
            // status, so this 404 arrives in a success response.
            Assert.Contains("\"errorCode\":404,", await client.GetStringAsync("/V3/ServerPlan/0/BackupDestinations"));
        }

        [Fact]
        public async Task AddBackupDestinationsAnswersThemAndRefusesOneWithoutName()
        {
            int planId = await NewPlan("added-to", 60);

            // The plan starts with no destinations, so the added tape is its first destination;
            // the null planName is ignored by the destination request.
            var added = await Send(HttpMethod.Post, $"/V3/ServerPlan/{planId}/BackupDestination", Plan(null, 0, "tape"));
            // new string[1] sends one destination with a null name, which CVMandatoryFields finds
            // by looking into the list's items.
            var unnamed = await Send(HttpMethod.Post, $"/AG/ServerPlan/{planId}/BackupDestination", Plan(null, 0, new string[1]));

            Assert.StartsWith($"{{\"backupDestinations\":[{{\"id\":{await FirstDestination(planId)},\"name\":\"tape\"}}],\"errorCode\":0,", added.body);
            Assert.Equal(HttpStatusCode.BadRequest, unnamed.status);
            Assert.Contains("[backupDestinationName]", unnamed.body);
        }

        [Fact]
        public async Task ModifyBackupDestinationChangesOnlyTheMembersGivenAndAMissingOneAnswersAnError()
        {
            int planId = await NewPlan("modified", 60, "disk");

            await client.PutAsJsonAsync($"/AG/ServerPlan/{planId}/BackupDestination/{await FirstDestination(planId)}", new { retentionPeriodDays = 7 });
            // Destination id 0 never exists, and the test expects status 200 with errorCode 404 in
            // the body, unlike a missing plan on delete.
            var missing = await Send(HttpMethod.Put, $"/V3/ServerPlan/{planId}/BackupDestination/0", new { retentionPeriodDays = 7 });

            Assert.Contains("\"disk\",\"retentionPeriodDays\":7}", await client.GetStringAsync($"/V3/ServerPlan/{planId}/BackupDestinations"));
            Assert.Equal(HttpStatusCode.OK, missing.status);
            Assert.Contains("\"errorCode\":404,", missing.body);
        }

        [Fact]
        public async Task DeleteBackupDestinationRemovesIt()
        {
            int planId = await NewPlan("pruned", 60, "disk", "tape");

            await client.DeleteAsync($"/V3/ServerPlan/{planId}/BackupDestination/{await FirstDestination(planId)}");

            // [^{]* keeps the match inside one object, so exactly one destination, tape, remains
            // after disk was removed.
            Assert.Matches("^{\"backupDestinations\":\\[{[^{]*\"tape\"[^{]*}\\],", await client.GetStringAsync($"/V3/ServerPlan/{planId}/BackupDestinations"));
        }
    }
}
