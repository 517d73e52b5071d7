/*
 * Runs the built UpdateClient program as a separate dotnet process inside a throwaway installation
 * folder from MakeInstallation, handing it a list file as a file URI. One test checks what the
 * program prints for a list. The other checks the hash-and-path lines it appends to the day's log
 * over two runs.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Xunit;

namespace UpdateClient.Tests
{
    public class ProgramTests
    {
        static string MakeInstallation()
        {
            // A random name under the temp folder keeps each test's installation apart from the
            // others.
            string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(Path.Combine(folder, "util"));
            File.WriteAllText(Path.Combine(folder, "util", "a.txt"), "hello");
            // An empty file covers the zero-length case.
            File.WriteAllText(Path.Combine(folder, "util", "b.txt"), "");
            // A file at the root shows up in the log as ./top.txt, unlike the util entries.
            File.WriteAllText(Path.Combine(folder, "top.txt"), "world");
            return folder;
        }

        // Runs the built program the way a user starts it, in the given folder, with a file:// list.
        static string Run(string folder, string list)
        {
            string listFile = Path.GetTempFileName();
            File.WriteAllText(listFile, list);
            var start = new ProcessStartInfo("dotnet") { WorkingDirectory = folder, RedirectStandardOutput = true };
            start.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "UpdateClient.dll"));
            start.ArgumentList.Add(new Uri(listFile).AbsoluteUri);
            using (var process = Process.Start(start))
            {
                // Reading all output before WaitForExit keeps the child from blocking on a full
                // output pipe.
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                Assert.Equal(0, process.ExitCode);
                return output;
            }
        }

        [Fact]
        public void PrintsFirstColumnOfList()
        {
            // Only the first tab-separated column of each list line should come back, each
            // followed by a newline, even the last line, which has none in the list.
            string output = Run(MakeInstallation(), "5d41402abc4b2a76b9719d911017c592\tutil/a.txt\nd41d8cd98f00b204e9800998ecf8427e\tutil/b.txt");
            Assert.Equal("5d41402abc4b2a76b9719d911017c592\nd41d8cd98f00b204e9800998ecf8427e\n", output);
        }

        [Fact]
        public void AppendsChecksumsToDailyLog()
        {
            string folder = MakeInstallation();
            Run(folder, "");
            Run(folder, "");
            string[] expected =
            {
                "5d41402abc4b2a76b9719d911017c592\tutil/a.txt",
                "d41d8cd98f00b204e9800998ecf8427e\tutil/b.txt",
                "7d793037a0760186574b0282f2f435e7\t./top.txt",
            };
            DateTime now = DateTime.Now;
            string log = Path.Combine(folder, "logs", "update_" + now.Year + "_" + now.Month + "_" + now.Day + ".log");
            // Both runs append the same three lines, so the expected set is doubled. Both sides
            // are sorted because the test does not check line order.
            Assert.Equal(expected.Concat(expected).OrderBy(line => line), File.ReadAllLines(log).OrderBy(line => line));
        }
    }
}
