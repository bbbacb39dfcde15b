/*
 * Runs the program against a stub service file, a stub controls file and a Mono file-backed event
 * log, all in one temporary folder that Given rebuilds for each test. The theory starts the
 * program with the service stopped, then expects it Running and one OutLog entry when an enabled
 * control's active value differs from its default, and none otherwise. The facts check
 * TuningInfo's control filtering and tuning directly.
 */
using System;
using System.IO;
using System.Linq;
using CMStatus;
using Xunit;

// STUBS_DIR and MONO_EVENTLOG_TYPE are process-wide, and the program's EventLog is static.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class JobTests
{
    private static readonly string Dir = Path.Combine(Path.GetTempPath(), "cmstatus-tests");

    private static void Given(string service, string controls)
    {
        // Deleting the folder first keeps files from an earlier test out of this one.
        if (Directory.Exists(Dir))
        {
            Directory.Delete(Dir, true);
        }
        Directory.CreateDirectory(Dir);
        File.WriteAllText(Path.Combine(Dir, "XTU3SERVICE"), service);
        File.WriteAllText(Path.Combine(Dir, "controls"), controls);
        Environment.SetEnvironmentVariable("STUBS_DIR", Dir);
        // Mono's "local:" event log keeps each entry as a file in a folder per log, which is why
        // the theory looks in log/OutLog.
        Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", "local:" + Path.Combine(Dir, "log"));
    }

    [Theory]
    [InlineData("29 1 36 40\n64 1 0 0", 1)]
    [InlineData("29 1 36 36\n64 1 0 3200", 1)]
    [InlineData("29 1 36 36\n64 1 0 0", 0)]
    [InlineData("29 0 36 40\n64 0 0 3200", 0)]
    public void ProgramStartsTheServiceAndLogsAnOverclock(string controls, int entries)
    {
        Given("Stopped", controls);
        typeof(TuningInfo).Assembly.EntryPoint.Invoke(null, new object[] { new string[0] });

        Assert.Equal("Running", File.ReadAllText(Path.Combine(Dir, "XTU3SERVICE")));
        string outLog = Path.Combine(Dir, "log", "OutLog");
        // A missing folder means nothing was logged.
        string[] logged = Directory.Exists(outLog) ? Directory.GetFiles(outLog) : new string[0];
        Assert.Equal(entries, logged.Length);
        Assert.All(logged, f => Assert.EndsWith("\nArg666^3", File.ReadAllText(f).TrimEnd()));
    }

    [Fact]
    public void GetAvailableControlsListsOnlyTheEnabled()
    {
        Given("Running", "29 1 36 40\n64 0 0 3200\n30 1 1 1");
        // Control 64 is disabled in the file, so only 29 and 30 remain, in file order.
        Assert.Equal(new uint[] { 29, 30 }, new TuningInfo().GetAvailableControls().Select(c => c.Id));
    }

    [Fact]
    public void TuneSetsTheValueThatIsReadNext()
    {
        Given("Running", "29 1 36 40");
        bool rebootRequired;
        Assert.True(new TuningInfo().Tune(29, 45, out rebootRequired));
        Assert.Equal(45m, new TuningInfo().GetClientTuningControl(29).ActiveValue);
        Assert.False(new TuningInfo().Tune(99, 1, out rebootRequired));
    }
}
