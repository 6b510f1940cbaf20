/*
 * Runs HasSufficientStack on a new thread with a 1 MiB stack, expecting 100,000 bytes to fit and
 * 4,000,000 not to.
 */
using System.Threading;
using HtmlAgilityPack;
using Xunit;

public class StackCheckerTests
{
    [Fact]
    public void HasSufficientStackMeasuresTheThreadsStack()
    {
        bool inside = false;
        bool beyond = true;
        Thread thread = new Thread(() =>
        {
            inside = StackChecker.HasSufficientStack(100000);
            beyond = StackChecker.HasSufficientStack(4000000);
        }, 1024 * 1024);
        thread.Start();
        thread.Join();
        Assert.True(inside);
        Assert.False(beyond);
    }
}
