/*
 * Runs a Python card server as a child process, shared once by every test class in the "cards"
 * collection, with assembly-wide parallelization turned off so those tests take turns on one
 * server and one card file. The constructor writes an events file, starts python3 cardserver.py
 * from the test output directory, copies each stdout line into a locked list, and then waits until
 * port 8080 accepts connections. Received searches that list for logged requests. PutCard and Card
 * write and read the card file. Dispose kills the server.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace bridavia.Tests
{
    /// <summary>
    /// Starts stubs/cardserver.py on 127.0.0.1:8080 with the tests' events and points the
    /// encoder stand-ins at a card file of the tests' own.
    /// </summary>
    public class CardServerFixture : IDisposable
    {
        public const string UsbEvent = "EVUSB";
        public const string LrEvent = "EVLR";
        /// <summary>
        /// The exact JSON body the client code returns for a successful server call; tests compare
        /// whole strings against it.
        /// </summary>
        public const string Success = "{\"rows\":null,\"total\":null,\"msg\":\"成功\",\"status\":\"success\"}";

        public static readonly string CardFile = Path.Combine(Path.GetTempPath(), "bridavia-tests-card.txt");

        private readonly Process clsServer;
        private readonly List<string> lstLines = new List<string>();

        public CardServerFixture()
        {
            // This must run before ProcessStartInfo is built at 105, because the start info copies
            // the current environment and the child inherits that copy.
            Environment.SetEnvironmentVariable("CARD_FILE", CardFile);
            string strEvents = Path.Combine(Path.GetTempPath(), "bridavia-tests-events.txt");
            // One line per event code; the values are the ones the tests later read back from
            // issued cards.
            File.WriteAllText(strEvents, UsbEvent + "=65552,208,01012,20261214120000,20261216120000\n"
                + LrEvent + "=123456,20261214120000,20261216120000,02,01,000007\n");

            ProcessStartInfo info = new ProcessStartInfo("python3", "cardserver.py \"" + strEvents + "\"");
            info.WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory;
            info.UseShellExecute = false;
            info.RedirectStandardOutput = true;
            info.StandardOutputEncoding = Encoding.UTF8;
            info.EnvironmentVariables["PYTHONIOENCODING"] = "utf-8";
            clsServer = Process.Start(info);
            clsServer.OutputDataReceived += (sender, e) =>
            {
                // Output events arrive on another thread, so every access to the list takes this
                // lock.
                lock (lstLines)
                {
                    lstLines.Add(e.Data);
                }
            };
            clsServer.BeginOutputReadLine();

            // Tries 100 connections 100 ms apart, about ten seconds in all, before giving up.
            for (int i = 0; i < 100; i++)
            {
                try
                {
                    new TcpClient("127.0.0.1", 8080).Close();
                    return;
                }
                catch (SocketException)
                {
                    Thread.Sleep(100);
                }
            }
            throw new InvalidOperationException("cardserver.py did not start");
        }

        /// <summary>
        /// Whether the server printed a request to that path holding every one of the fragments.
        /// </summary>
        public bool Received(string strPath, params string[] strFragments)
        {
            // Output arrives asynchronously, so the list is rescanned up to 20 times, 100 ms
            // apart, before reporting false.
            for (int i = 0; i < 20; i++)
            {
                lock (lstLines)
                {
                    foreach (string strLine in lstLines)
                    {
                        // The space after the path stops a search for "createCard" from matching
                        // "createCardLast"; with no fragments, any line for that path matches;
                        // null lines from end of stream are skipped.
                        if (strLine != null && strLine.StartsWith("/mineria/lock/" + strPath + " ")
                            && Array.TrueForAll(strFragments, strLine.Contains))
                        {
                            return true;
                        }
                    }
                }
                Thread.Sleep(100);
            }
            return false;
        }

        public static void PutCard(string strCard)
        {
            File.WriteAllText(CardFile, strCard);
        }

        public static string Card()
        {
            return File.ReadAllText(CardFile);
        }

        public void Dispose()
        {
            // Only the server is killed; the events file stays in the temp folder.
            clsServer.Kill();
            File.Delete(CardFile);
        }
    }

    [CollectionDefinition("cards")]
    public class CardsCollection : ICollectionFixture<CardServerFixture>
    {
    }
}
