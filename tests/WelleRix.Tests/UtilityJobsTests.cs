/*
 * Exercises a content-store save helper, per-country product-condition classification, SMTP email
 * sending, Base64 round-tripping and part-number validation. The save tests start a local content
 * store on port 28081 and read back the stored item by the returned id. The email test runs a
 * minimal SMTP responder on a loopback listener in a background task and checks the client lines
 * it records.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using WeldeMex.Alexandria;
using WeldeMex.PSCommonLib.Types;
using WeldeMex.WelleRix.Lib;
using WeldeMex.WelleRix.Types;
using Xunit;

namespace WelleRix.Tests
{
    /// <summary>Content store, product condition and small utilities.</summary>
    public class UtilityJobsTests
    {
        [Fact]
        public void SaveDataToAlexandriaDataStoreStoresThePageAndReturnsItsId()
        {
            // The using block disposes the store when the test ends, whatever the assertions do.
            using (var store = new ContentStoreStandIn(28081))
            {
                store.Start();
                const string page = "<html><body>Widget – 19,99 €</body></html>";

                // The returned id indexes store.Items, so a positive id must map to a stored entry
                // whose fields carry the seller and match numbers as strings, for example 42
                // becomes "42".
                var id = new AlexandriaHelper().SaveDataToAlexandriaDataStore(page, 42, 7, 99, new DateTime(2026, 1, 2), "127.0.0.1", "proc-1", out var errorOccured, out var errorDescription);

                Assert.True(id > 0);
                Assert.False(errorOccured);
                Assert.Equal(page, store.Items[id].Content);
                Assert.Equal("42", store.Items[id].Fields["sellerID"]);
                Assert.Equal("99", store.Items[id].Fields["productMatchID"]);
            }
        }

        [Fact]
        public void SaveDataToAlexandriaDataStoreReportsTheErrorWhenNothingListens()
        {
            // No store is started here, so the helper is expected to report failure through -1 and
            // errorOccured rather than by throwing.
            var id = new AlexandriaHelper().SaveDataToAlexandriaDataStore("<html/>", 42, 7, 99, DateTime.Now, "127.0.0.1", "proc-1", out var errorOccured, out _);

            Assert.Equal(-1, id);
            Assert.True(errorOccured);
        }

        /// <summary>
        /// Each row pairs raw condition text with a country; unrecognised text such as "mint" and a
        /// null value are both expected to yield UNKNOWN.
        /// </summary>
        [Theory]
        [InlineData("Used - Like New", CountryTypes.UNITED_STATES, ProductConditionTypes.USED)]
        [InlineData("Refurbished", CountryTypes.UNITED_STATES, ProductConditionTypes.REFURBISHED)]
        [InlineData("Brand new", CountryTypes.CANADA, ProductConditionTypes.NEW)]
        [InlineData("Gebraucht - gut", CountryTypes.GERMANY, ProductConditionTypes.USED)]
        [InlineData("Neuf", CountryTypes.FRANCE, ProductConditionTypes.NEW)]
        [InlineData("Nuevo", CountryTypes.SPAIN, ProductConditionTypes.NEW)]
        [InlineData("Usato", CountryTypes.ITALY, ProductConditionTypes.USED)]
        [InlineData("mint", CountryTypes.UNITED_STATES, ProductConditionTypes.UNKNOWN)]
        [InlineData(null, CountryTypes.UNITED_STATES, ProductConditionTypes.UNKNOWN)]
        public void LookupProductConditionTypeClassifiesTheTextPerCountry(string text, CountryTypes country, ProductConditionTypes expected)
        {
            Assert.Equal(expected, new ProductHelper().LookupProductConditionType(text, country));
        }

        [Fact]
        public void SendEmailDeliversTheMessageToTheSmtpServer()
        {
            // The listener starts before SendEmail runs, so the client's connection has something
            // to accept it.
            var listener = new TcpListener(IPAddress.Loopback, 28025);
            listener.Start();
            try
            {
                var received = Task.Run(() => ReceiveOneMessage(listener));

                EmailHelper.SendEmail("Cart price missing", "<b>plp 7</b>", "team@shop.example", "crawler@shop.example", "127.0.0.1");

                // The 30-second bound keeps the test from hanging if the exchange never reaches
                // QUIT; Result is read only after Wait returns true.
                Assert.True(received.Wait(TimeSpan.FromSeconds(30)));
                Assert.Contains("RCPT TO:<team@shop.example>", received.Result);
                Assert.Contains("Subject: Cart price missing", received.Result);
                Assert.Contains("<b>plp 7</b>", received.Result);
            }
            finally
            {
                listener.Stop();
            }
        }

        /// <summary>
        /// Answers one SMTP client: greeting 220, 354 for DATA, 250 after the body and for every
        /// other command, 221 on QUIT. The returned transcript holds only lines the client sent.
        /// </summary>
        private static string ReceiveOneMessage(TcpListener listener)
        {
            using (var client = listener.AcceptTcpClient())
            using (var stream = client.GetStream())
            using (var reader = new StreamReader(stream, Encoding.ASCII))
            using (var writer = new StreamWriter(stream, Encoding.ASCII) { NewLine = "\r\n", AutoFlush = true })
            {
                var transcript = new StringBuilder();
                // The greeting is written first because an SMTP client waits for it before sending
                // any command.
                writer.WriteLine("220 localhost ready");
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    transcript.AppendLine(line);
                    // Uppercasing lets commands match in any letter case.
                    var command = line.ToUpperInvariant();
                    if (command.StartsWith("DATA"))
                    {
                        writer.WriteLine("354 end with .");
                        // A lone dot ends the body and is not recorded; a null line means the
                        // client closed the connection.
                        while ((line = reader.ReadLine()) != null && line != ".")
                        {
                            transcript.AppendLine(line);
                        }
                        writer.WriteLine("250 queued");
                    }
                    else if (command.StartsWith("QUIT"))
                    {
                        writer.WriteLine("221 bye");
                        // Stopping after QUIT keeps the reader from blocking on a line that will
                        // never arrive.
                        break;
                    }
                    else
                    {
                        writer.WriteLine("250 ok");
                    }
                }
                return transcript.ToString();
            }
        }

        [Fact]
        public void StringHelperRoundTripsBase64()
        {
            // The non-ASCII character checks that conversion keeps characters beyond plain ASCII
            // intact.
            Assert.Equal("Zürich 8001", StringHelper.Base64ToString(StringHelper.StringToBase64("Zürich 8001")));
        }

        [Theory]
        [InlineData("WX-100/B", true)]
        [InlineData("WX-100<br>", false)]
        public void ManufacturerPartNumbersWithMarkupAreRejected(string partNumber, bool valid)
        {
            // A hyphen and slash are accepted, while an HTML tag such as <br> is expected to make
            // the number invalid.
            Assert.Equal(valid, Validator.IsValidManufacturerPartNumber(partNumber));
        }
    }
}
