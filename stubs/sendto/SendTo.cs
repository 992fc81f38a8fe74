// Stand-in for the outside mail program (SendTo.exe) that GalroRel runs from File > Send To to
// mail an .mff file. It is not part of the product and sends nothing: it writes the message it
// is handed (recipients, subject, body and the attached file) as one file into the outbox folder
// ~/SendTo/outbox, and prints that file's path.
//
// Usage: mono SendTo.exe -files "<file>[;<file>]" -to "<addr>[;<addr>]" -subject "<text>" -body "<text>" [-]
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace SendTo
{
    static class Program
    {
        static int Main(string[] args)
        {
            var opt = new Dictionary<string, string>();
            for (int i = 0; i + 1 < args.Length; i += 2)
                opt[args[i]] = args[i + 1];
            string Get(string key) => opt.TryGetValue(key, out string v) ? v : "";

            string outbox = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "SendTo", "outbox");
            Directory.CreateDirectory(outbox);

            var msg = new StringBuilder();
            msg.Append("To: ").Append(Get("-to")).Append('\n');
            msg.Append("Subject: ").Append(Get("-subject")).Append('\n');
            string[] files = Get("-files").Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
            foreach (string f in files)
                msg.Append("Attachment: ").Append(Path.GetFileName(f)).Append('\n');
            msg.Append('\n').Append(Get("-body")).Append('\n');
            foreach (string f in files)
            {
                msg.Append("\n--- ").Append(Path.GetFileName(f)).Append(" ---\n");
                msg.Append(File.Exists(f) ? File.ReadAllText(f) : "(file not found: " + f + ")\n");
            }

            string name = Path.Combine(outbox, "message-" + DateTime.Now.ToString("yyyyMMdd-HHmmss-fff") + ".txt");
            File.WriteAllText(name, msg.ToString());
            Console.WriteLine(name);
            return 0;
        }
    }
}
