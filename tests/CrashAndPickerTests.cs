/*
 * Checks crash reporting and the video picker on a launched app. Uncaught Java throwables and
 * unobserved task exceptions should land in exceptions.log under Personal, each report opening
 * with a line that starts "=== ". Start deletes the log before launching, so Reports sees only the
 * current test's output and answers "" when nothing was written. The picker test feeds a Uri or
 * null through StandInDevice and reads it back from IVideoPicker.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Android;
using ElteNex;
using ElteNex.Droid;
using FormsVideoLibrary;
using Xamarin.Forms;
using Xunit;
using static AppFiles;

public class CrashAndPickerTests
{
    static readonly string Log = Path.Combine(Personal, "exceptions.log");

    /// <summary>
    /// Counts its calls so the test can tell the handler in place before the app started was
    /// reached exactly once.
    /// </summary>
    class PreviousHandler : Java.Lang.Object, Java.Lang.Thread.IUncaughtExceptionHandler
    {
        public int Calls;
        public void UncaughtException(Java.Lang.Thread t, Java.Lang.Throwable e) => Calls++;
    }

    static void Start()
    {
        StandInDevice.Reset();
        if (File.Exists(Log))
            File.Delete(Log);
        StandInDevice.Launch(typeof(MainActivity).Assembly);
    }

    static string Reports() => File.Exists(Log) ? File.ReadAllText(Log) : "";

    // Job 16: a Java crash on the main thread is kept once, then goes on to the handler that was there before.
    [Fact]
    public void JavaThrowableReachesTheListenerOnceThenThePreviousHandler()
    {
        var previous = new PreviousHandler();
        // Installed before launch so it is the handler already in place when the app starts.
        Java.Lang.Thread.DefaultUncaughtExceptionHandler = previous;
        Start();
        // Launching a second time checks that a repeated start still yields a single report per
        // crash.
        StandInDevice.Launch(typeof(MainActivity).Assembly);

        StandInDevice.ThrowUncaught(new Java.Lang.Exception("reader lost"));

        // Counting lines that begin with "=== " counts reports, one per crash.
        Assert.Equal(1, Regex.Matches(Reports(), "^=== ", RegexOptions.Multiline).Count);
        Assert.Contains("reader lost", Reports());
        Assert.Equal(1, previous.Calls);
    }

    [Fact]
    public void UnobservedTaskExceptionReachesTheListener()
    {
        Start();
        // Made and dropped on a thread of its own, so no stack slot here keeps the task alive.
        var thread = new Thread(() => ((IAsyncResult)Task.Run(() => throw new InvalidOperationException("lost in a task"))).AsyncWaitHandle.WaitOne());
        thread.Start();
        thread.Join();
        // Unobserved task exceptions surface only when the faulted task is collected and
        // finalized, so this loops up to 20 times, about 200 ms of sleeps, until the log has text.
        for (int i = 0; i < 20 && Reports() == ""; i++)
        {
            GC.Collect();
            GC.WaitForPendingFinalizers();
            Thread.Sleep(10);
        }
        Assert.Contains("lost in a task", Reports());
    }

    [Fact]
    public void WithNoListenerTheReportIsDropped()
    {
        Start();
        // Clearing the listener after launch leaves the global handler nowhere to send the report.
        DependencyService.Get<IGlobalExceptionHandlerHelper>().SetGlobalExceptionHandlerListener(null);
        StandInDevice.ThrowUncaught(new Java.Lang.Exception("nobody hears"));
        Assert.Equal("", Reports());
    }

    // Job 19: the system picker's file comes back as a Uri string; a cancelled pick gives null.
    [Theory]
    [InlineData("content://media/external/video/media/7")]
    [InlineData(null)]
    public void PickedVideoComesBackOrNullWhenCancelled(string picked)
    {
        Start();
        StandInDevice.PickedFile = picked;
        var pick = DependencyService.Get<IVideoPicker>().GetVideoFileAsync();
        // RunPending delivers the picker's result, which completes the task at once and returns to
        // MainActivity.
        StandInDevice.RunPending();
        Assert.True(pick.IsCompleted);
        Assert.Equal(picked, pick.Result);
        Assert.IsType<MainActivity>(StandInDevice.CurrentActivity);
    }
}
