/*
 * Unit tests for the installer helpers: the analytics event body, e-mail checks, a named-pipe
 * round trip through OpenPipeServer and ReadToEnd, capped reads, and the embedded resources.
 */
using System;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using GarsaZa.Analytics;
using GarsaZa.Commons;
using GarsaZa.Models;
using Xunit;

namespace Sollenix.Tests
{
    public class GarsaZaTests
    {
        [Fact]
        public void AnalyticsBodyCarriesEveryFieldEncoded()
        {
            var body = AnalyticsUtils.ComposeAnalyticsCallbackData("10&01", AnalyticsOperation.Reinstall, OperationResult.Cancelled, true, "a b");
            // Splitting on & and = works only because every value is escaped; an unescaped & in
            // the aid would break the dictionary.
            var fields = body.Split('&').Select(pair => pair.Split('=')).ToDictionary(pair => pair[0], pair => pair[1]);

            Assert.Equal("1", fields["v"]);
            Assert.False(string.IsNullOrEmpty(fields["tid"]));
            Assert.True(Guid.TryParse(fields["cid"], out _));
            Assert.Equal("event", fields["t"]);
            Assert.Equal("Reinstall", fields["ec"]);
            Assert.Equal("Cancelled", fields["ea"]);
            // 10&01 comes back as 10%2601, which shows the aid is escaped.
            Assert.Equal("10%2601", fields["el"]);
            Assert.Equal("1", fields["cd1"]);
            Assert.Equal("a%20b", fields["cd2"]);
            Assert.Equal(string.Empty, AnalyticsUtils.ComposeAnalyticsCallbackData(string.Empty, AnalyticsOperation.Install, OperationResult.Success, false, null));
        }

        [Fact]
        public void EmailValidationAcceptsOnlyLocalAtDomainTld()
        {
            Assert.True(ValidationUtils.IsValidEmail("user.name@mail.example.com"));
            // Each case breaks one part of the pattern: no @, no dot after the @, an empty local
            // part, a trailing dot, a space, or two @ signs.
            foreach (var email in new[] { null, string.Empty, "user", "user@domain", "@domain.com", "user@domain.", "us er@domain.com", "a@b@c.com" })
            {
                Assert.False(ValidationUtils.IsValidEmail(email), email);
            }
        }

        [Fact]
        public void PipeServerReadsWhatTheClientWrote()
        {
            var pipeName = "GarsaZaTest" + Guid.NewGuid().ToString("N");
            string message = null;
            var received = new ManualResetEventSlim();
            // The callback runs on a pool thread, and the event hands its result back to the test
            // thread.
            CommunicationUtils.OpenPipeServer(pipeName, result =>
            {
                using (var server = (NamedPipeServerStream)result.AsyncState)
                {
                    server.EndWaitForConnection(result);
                    message = Encoding.UTF8.GetString(IoUtils.ReadToEnd(server, -1));
                }

                received.Set();
            }, 100);

            // Disposing the client closes its end of the pipe, so the server's ReadToEnd sees end
            // of stream and returns.
            using (var client = new NamedPipeClientStream(".", pipeName, PipeDirection.Out))
            {
                client.Connect(5000);
                var bytes = Encoding.UTF8.GetBytes("close");
                client.Write(bytes, 0, bytes.Length);
            }

            // Waits five seconds at most, so a lost connection fails the test instead of hanging
            // it.
            Assert.True(received.Wait(5000));
            Assert.Equal("close", message);
        }

        [Fact]
        public void ReadToEndStopsAtMaxLength()
        {
            var stream = new MemoryStream(Encoding.ASCII.GetBytes("0123456789"));

            // Both reads use one stream: the first stops after 4 bytes, and the second carries on
            // from there to the end.
            Assert.Equal("0123", Encoding.ASCII.GetString(IoUtils.ReadToEnd(stream, 4)));
            Assert.Equal("456789", Encoding.ASCII.GetString(IoUtils.ReadToEnd(stream, -1)));
        }

        [Fact]
        public void EveryDesignerResourceIsEmbedded()
        {
            // Reflection walks every public static string property of the generated Resources
            // class, and each one must be non-empty.
            var properties = typeof(GarsaZa.Properties.Resources).GetProperties(BindingFlags.Public | BindingFlags.Static)
                .Where(property => property.PropertyType == typeof(string));
            foreach (var property in properties)
            {
                Assert.False(string.IsNullOrEmpty((string)property.GetValue(null)), property.Name);
            }

            Assert.StartsWith(@"{\rtf1", Encoding.ASCII.GetString(GarsaZa.Properties.Resources.license));
        }
    }
}
