/*
 * Checks CommandLineOptions.parse against three command lines: a lone file path, a full print
 * request, and an unknown option. Each call passes the argument array and a StringWriter that
 * collects error text, and gets the filled StartupOptions back through an out parameter. The bool
 * result says whether the line was accepted.
 */
using System.IO;
using TicketPrinter;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The command line as the program's Main reads it through CommandLineOptions.parse.
    /// </summary>
    public class CommandLineTests
    {
        [Fact]
        public void BarePathOpensThatFileAndPrintsNothing()
        {
            StringWriter errors = new StringWriter();
            StartupOptions options;

            // The path contains a space but arrives as one argument, so it must pass through
            // unsplit; the bare path alone marks the file as loaded without asking for a print.
            Assert.True(CommandLineOptions.parse(new[] { @"C:\Tickets\My Ticket.ticx" }, errors, out options));

            Assert.True(options.startupFileLoaded);
            Assert.Equal(@"C:\Tickets\My Ticket.ticx", options.paramaterTicketFile);
            Assert.False(options.startPrintJob);
            Assert.False(options.exitafterprint);
            Assert.Equal("", errors.ToString());
        }

        [Fact]
        public void FullPrintRequestFillsEveryOption()
        {
            StartupOptions options;

            // Each value-taking option uses the argument after it, so "12" must become the integer
            // quantity and "A Film" the movie name; showNotifications is expected to stay false on
            // this line.
            Assert.True(CommandLineOptions.parse(new[] { "ticket.ticx", "--print", "--quantity", "12", "--printer", "Box Office",
                "--layout", "default.xml", "--imdbid", "tt0000001", "--movie", "A Film", "--exit" }, new StringWriter(), out options));

            Assert.True(options.startupFileLoaded);
            Assert.Equal("ticket.ticx", options.paramaterTicketFile);
            Assert.True(options.startPrintJob);
            Assert.Equal(12, options.parameterPrintQuantity);
            Assert.Equal("Box Office", options.parameterPrinter);
            Assert.Equal("default.xml", options.parameterPageLayout);
            Assert.Equal("tt0000001", options.parameterimdbid);
            Assert.Equal("A Film", options.parametermoviename);
            Assert.True(options.exitafterprint);
            Assert.False(options.showNotifications);
        }

        [Fact]
        public void BadOptionIsReportedAndStartsNothing()
        {
            StringWriter errors = new StringWriter();
            StartupOptions options;

            // The unknown option makes parse return false and write its name to the error writer;
            // the valid arguments before it must not leave the print or file flags set.
            Assert.False(CommandLineOptions.parse(new[] { "ticket.ticx", "--print", "--colour", "red" }, errors, out options));

            Assert.Contains("colour", errors.ToString());
            Assert.False(options.startPrintJob);
            Assert.False(options.startupFileLoaded);
        }
    }
}
