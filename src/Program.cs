using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Security.Cryptography;

namespace UpdateClient
{
    class Program
    {
        static string MAIN_FOLDER = ".";
        static string UTIL_FOLDER = "util/";
        static string URL = "https://updates.example/md5/master/README.md"; 
        static void Main(string[] args)
        {
            if (args.Length > 0)
                URL = args[0];
            string log_folder = "logs/";
            Boolean exist = Directory.Exists(log_folder);
            if (!exist)
                Directory.CreateDirectory(log_folder);
            // Month and day are not zero-padded, so month 3, day 5 gives a name ending "_3_5.log";
            // one file per day collects every run.
            string log_file = log_folder + "update_" + DateTime.Now.Year + "_" + DateTime.Now.Month + "_" + DateTime.Now.Day + ".log";
            
            Dictionary<string, string> LastModifiedUtilFile = new Dictionary<string, string>();

            // do a GET from remote URL
            WebClient client = new WebClient();
            Stream stream = client.OpenRead(URL);
            StreamReader reader = new StreamReader(stream);
            String content = reader.ReadToEnd();
            reader.Close();
            client.Dispose();
            // Splitting only on '\n' leaves any '\r' at the end of each line, and a trailing
            // newline yields a final empty entry.
            string[] updated_lines = content.Split('\n');
            foreach (string line in updated_lines)
            {
                // Split always returns at least one element, so fields[0] exists even for an empty
                // line or a line without a tab, where it is the whole line.
                string[] fields = line.Split('\t');
                Console.Write(fields[0] + "\n");
            }
            

            // Log checksums of files in util folder
            
            foreach (string filePath in Directory.EnumerateFiles(UTIL_FOLDER, "*"))
            {
                using (var md5 = MD5.Create())
                {
                    using (var fileStream = File.OpenRead(filePath))
                    {
                        //calculating MD5 checksum of a file using C#
                        var hash = md5.ComputeHash(fileStream);
                        // The 16 hash bytes become 32 lowercase hex characters with no dashes.
                        var md5_string = BitConverter.ToString(hash).Replace("-", "").ToLowerInvariant();
                        Logger(md5_string +"\t" + filePath, log_file);
                    }
                }
            }

            // Only top-level files are listed, so files under util/ and logs/ are not hashed a
            // second time here.
            foreach (string filePath in Directory.EnumerateFiles(MAIN_FOLDER, "*"))
            {
                using (var md5 = MD5.Create())
                {
                    using (var fileStream = File.OpenRead(filePath))
                    {
                        //calculating MD5 checksum of a file using C#
                        var hash = md5.ComputeHash(fileStream);
                        var md5_string = BitConverter.ToString(hash).Replace("-", "").ToLowerInvariant();
                        Logger(md5_string +"\t" + filePath, log_file);
                    }
                }
            }
        }
        /// <summary>
        /// Opens in append mode for each call, so every entry goes to the end of the file.
        /// </summary>
        static void Logger(string lines, string filename)
        {
            //Append a line to the log file.
            StreamWriter file = new StreamWriter(filename, true);
            file.WriteLine(lines);        
            file.Close();
        }
    }
}
