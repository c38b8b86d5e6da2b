/*
 * Saves one clinic's e-mail settings through the messages endpoint of the test backend and reads
 * them back by clinic id.
 */
using PelleZo.ApiResponse;
using SELRELIA.Library.Api;

namespace SELRELIA.Tests
{
    /// <summary>
    /// The e-mail settings of CommonViews, through the Library code they rest on.
    /// </summary>
    public class MessagesAndJournalsTests : IClassFixture<ApiServerFixture>
    {
        private readonly EndpointFactory _factory;

        public MessagesAndJournalsTests(ApiServerFixture server)
        {
            _factory = server.Factory;
        }

        [Fact]
        public async Task SavedEmailSettingsReadBackForTheirClinic()
        {
            // The clinic id is the key for the read below. From is sent but not compared.
            await _factory.MessagesEndPoint.UpdateEmailSettings(new EmailSettings { IdClinic = "clinic-mail", ServerUrl = "smtp.praxis.ch", Port = 587, UseSSL = true, From = "praxis@praxis.ch" });

            var read = await _factory.MessagesEndPoint.GetEmailSettingsByClinic("clinic-mail");
            Assert.Equal(("smtp.praxis.ch", 587, true), (read.ServerUrl, read.Port, read.UseSSL));
        }
    }
}
