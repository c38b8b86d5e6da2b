using PelleZo.ApiResponse;
using SELRELIA.Library.Classes;
using SELRELIA.Library.Utils;
using SELRELIA.Patients.Common;

namespace SELRELIA.Tests;

public class PatientsRulesTests
{
    // The imaging program answers in the exchange file the dashboard wrote: READY=1 with no error
    // level, or level 0, hands the file on; any other level keeps waiting.
    [Theory]
    [InlineData("READY=1\nERRORLEVEL=0", true)]
    [InlineData("ready=1", true)]
    [InlineData("READY=1\nERRORLEVEL=3", false)]
    [InlineData("READY=0", false)]
    public async Task ImagingAnswerIsReadyOnlyWithoutAnErrorLevel(string answer, bool ready)
    {
        var file = Path.Combine(Path.GetTempPath(), $"patient_{Guid.NewGuid():N}.ini");
        File.WriteAllText(file, "[PATIENT]\nPATID=1");
        File.SetLastWriteTime(file, DateTime.Now.AddMinutes(-1));
        var answered = new TaskCompletionSource<string>();
        var monitor = new VddsResponseMonitor(file) { OnReady = path => answered.TrySetResult(path) };
        try
        {
            File.WriteAllText(file, answer);
            var first = await Task.WhenAny(answered.Task, Task.Delay(ready ? 10000 : 4500));
            Assert.Equal(ready, first == answered.Task);
            if (ready)
                Assert.Equal(file, answered.Task.Result);
        }
        finally
        {
            if (!ready)
                monitor.Stop();
            File.Delete(file);
        }
    }

    // The dashboard's medical history reads newest first, shows each day's date on its first line
    // only and names the practitioner by initials.
    [Fact]
    public void MedicalHistoryLinesShowEachDayOnceNewestFirst()
    {
        SharedData.AllEmployees ??= new List<Employee>();
        SharedData.AllEmployees.Add(new Employee { IdEmployee = "mh-emp", Initials = "AB" });
        var category = new ClinicMHCategory { ShortName = "TX" };
        var lines = new List<MedicalHistory>
        {
            new() { IdMedicalHistory = "old", Date = new DateTime(2024, 5, 9), MHCategory = category },
            new() { IdMedicalHistory = "morning", Date = new DateTime(2024, 5, 10, 9, 0, 0), MHCategory = category, IdEmployee = "mh-emp" },
            new() { IdMedicalHistory = "noon", Date = new DateTime(2024, 5, 10, 12, 0, 0), MHCategory = category },
        }.FillDateString();

        Assert.Equal(new[] { "noon", "morning", "old" }, lines.Select(l => l.IdMedicalHistory));
        Assert.Equal(new[] { new DateTime(2024, 5, 10).ToShortDateString(), "", new DateTime(2024, 5, 9).ToShortDateString() }, lines.Select(l => l.DateString));
        Assert.Equal("AB", lines[1].Behandler);
    }

    // An "AD" line is shown as RTF: its braces, backslashes and line breaks are escaped, once, however
    // often the screen fills the same lines; a line without category does not stop the list.
    [Fact]
    public void MedicalHistoryAdTextBecomesRtfOnce()
    {
        SharedData.AllEmployees ??= new List<Employee>();
        var lines = new List<MedicalHistory>
        {
            new() { IdMedicalHistory = "ad", Date = new DateTime(2024, 5, 10), MHCategory = new ClinicMHCategory { ShortName = "AD" }, Text = "Pain {left}\r\nswelling" },
            new() { IdMedicalHistory = "none", Date = new DateTime(2024, 5, 9) },
        };

        string rtf = lines.FillDateString()[0].Text;
        Assert.Contains(@"Pain \{left\}\line swelling}", rtf);
        Assert.Equal(rtf, lines.FillDateString()[0].Text);
    }
}
