using PelleZo.ApiResponse;
using SELRELIA.Library.Api;
using SELRELIA.Library.Classes;

namespace SELRELIA.Tests
{
    /// <summary>
    /// The e-mail settings and message dialogs of CommonViews, through the Library code they rest on.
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
            await _factory.MessagesEndPoint.UpdateEmailSettings(new EmailSettings { IdClinic = "clinic-mail", ServerUrl = "smtp.praxis.ch", Port = 587, UseSSL = true, From = "praxis@praxis.ch" });

            var read = await _factory.MessagesEndPoint.GetEmailSettingsByClinic("clinic-mail");
            Assert.Equal(("smtp.praxis.ch", 587, true), (read.ServerUrl, read.Port, read.UseSSL));
        }

        [Theory]
        [InlineData("anna.muster@praxis.ch", true)]
        [InlineData("anna.muster@praxis", false)]
        [InlineData("anna muster@praxis.ch", false)]
        [InlineData("anna@@praxis.ch", false)]
        [InlineData("", false)]
        [InlineData(null, false)]
        public void SendDialogAcceptsOnlyAnAddressOfEmailShape(string address, bool valid)
        {
            Assert.Equal(valid, address.IsValidEmailFormat());
        }
    }
}
