// Stand-in for the mail and SMS gateways behind SELRELIA's backend: not real gateways. Nothing
// leaves this machine: a message counts as sent when it names a recipient, and each message is
// written to the message log (MessageLog) as the service would write it.
using System.Text.Json.Nodes;

namespace ApiServer
{
    /// <summary>SendEmail, SendSms, TestEmailSettings and CheckCredits of the messages routes.</summary>
    public static class Gateways
    {
        private const int Sms = 1, Email = 2;

        public static IResult Answer(Call call)
        {
            var message = call.Body as JsonObject ?? new JsonObject();
            switch (call.Route.Name)
            {
                case "SendEmail":
                    return Backend.Json(Send(call.Store, message, Email, Model.Text(message["Subject"]), Model.Text(message["Body"]) ?? Model.Text(message["HTMLBody"])));
                case "SendSms":
                    // The service answers "status:1" for a sent SMS.
                    return Backend.Json("status:" + (Send(call.Store, message, Sms, "SMS", Model.Text(message["Text"])) ? 1 : 0));
                case "TestEmailSettings":
                    // The test mail goes from the settings' sender to itself, through their server.
                    var test = new JsonObject { ["IdClinic"] = message["IdClinic"]?.DeepClone(), ["To"] = message["From"]?.DeepClone() };
                    return Backend.Json(!Model.IsEmpty(message["ServerUrl"]) && Send(call.Store, test, Email, "Test", "E-mail settings test"));
                case "CheckCredits":
                    var sent = call.Store.Find("MessageLog", log => Model.Equal(log["IdClinic"], call.Value("idClinic")) && Model.Equal(log["IdMessageType"], Sms.ToString())).Count;
                    return Backend.Json($"The SMS gateway stand-in counts no credits; {sent} SMS sent for this clinic");
                default:
                    return null;
            }
        }

        private static bool Send(JsonStore store, JsonObject message, int type, string title, string text)
        {
            var sent = !Model.IsEmpty(message["To"]);
            store.Save("MessageLog", new JsonObject
            {
                ["IdClinic"] = message["IdClinic"]?.DeepClone(),
                ["IdMessageType"] = type,
                ["Contact"] = message["To"]?.DeepClone(),
                ["Title"] = title,
                ["Text"] = text,
                ["Date"] = DateTime.Now,
                ["Delivered"] = sent,
            });
            return sent;
        }
    }
}
