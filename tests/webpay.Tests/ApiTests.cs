/*
 * Runs the web app in memory against the TDS stub, filled from two SQL scripts, and checks the
 * payslip and weather forecast endpoints over HTTP. xUnit builds a new class instance for every
 * test, so each test starts its own stub on a free port. It then gets a client whose PayrollDb
 * connection string points at that stub, so the app reads the scripts' rows.
 */
using System.Text.Json;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc.Testing;
using SqlServerStub;
using Xunit;

namespace webpay.Tests
{
    public class ApiTests : IClassFixture<WebApplicationFactory<Program>>
    {
        private readonly HttpClient _client;

        public ApiTests(WebApplicationFactory<Program> factory)
        {
            // Port 0 lets the OS choose a free port, whose number Start returns. The script paths
            // are resolved against the current directory.
            var port = TdsServer.Start(0, "Payslips.sql", "SamplePayslips.sql");
            _client = factory.WithWebHostBuilder(builder => builder.UseSetting("ConnectionStrings:PayrollDb",
                $"Data Source=127.0.0.1,{port};User ID=test")).CreateClient();
        }

        /// <summary>
        /// GetStringAsync throws on a non-success status, so a failing endpoint fails the test
        /// before any assertion runs.
        /// </summary>
        private async Task<JsonElement> GetJson(string url) =>
            JsonDocument.Parse(await _client.GetStringAsync(url)).RootElement;

        [Fact]
        public async Task EmployeePayslipComesBackWithItsFields()
        {
            var payslip = await GetJson("/api/payslips/employee?employeeId=1001&year=1403&month=2");

            Assert.Equal("علی رضایی", payslip.GetProperty("نام_پرسنل").GetString());
            Assert.Equal("اردیبهشت", payslip.GetProperty("ماه_شمسی").GetString());
        }

        /// <summary>
        /// A month with no payslip should give 404, and a query without employeeId should give 400.
        /// </summary>
        [Theory]
        [InlineData("employeeId=1001&year=1403&month=5", 404)]
        [InlineData("year=1403&month=1", 400)]
        public async Task EmployeePayslipErrors(string query, int status)
        {
            var response = await _client.GetAsync("/api/payslips/employee?" + query);

            Assert.Equal(status, (int)response.StatusCode);
        }

        [Fact]
        public async Task AllPayslipsComeBack()
        {
            var payslips = await GetJson("/api/payslips");

            // Assert.Equal compares the sequences element by element, so both the count and the
            // order of the payslips matter.
            Assert.Equal(new[] { "1", "2", "1" },
                payslips.EnumerateArray().Select(p => p.GetProperty("mounth").GetString()));
        }

        [Fact]
        public async Task WeatherForecastCoversTheNextFiveDays()
        {
            var forecasts = await GetJson("/WeatherForecast");

            // The expected dates run from tomorrow to five days ahead, each at midnight because
            // DateTime.Today carries no time of day, so the returned dates must match exactly.
            Assert.Equal(Enumerable.Range(1, 5).Select(day => DateTime.Today.AddDays(day)),
                forecasts.EnumerateArray().Select(f => f.GetProperty("date").GetDateTime()));
        }
    }
}
