using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

/// <summary>
/// The update server's dir info: the resource version it offers and the game servers. Request
/// fetches it from the build setting "dir_url"; the reply is UTF-8 lines "version=v" and
/// "server=name,host,port".
/// </summary>
public static class UpdateInfo
{
    public class Server
    {
        public string Name;
        public string Host;
        public int Port;
    }

    public static bool Got;
    public static string Version;
    public static readonly List<Server> Servers = new List<Server>();

    /// <summary>Asks for the dir info; a reply sets Version and Servers and Got; a failure changes nothing.</summary>
    public static void Request()
    {
        WebJobs.Get(BuildSettings.Get("dir_url"), (ok, body) =>
        {
            if (!ok) return;
            Version = null;
            Servers.Clear();
            foreach (string raw in Encoding.UTF8.GetString(body).Split('\n'))
            {
                string line = raw.Trim();
                if (line.StartsWith("version=")) Version = line.Substring(8);
                else if (line.StartsWith("server="))
                {
                    string[] f = line.Substring(7).Split(',');
                    int port;
                    if (f.Length == 3 && int.TryParse(f[2], out port))
                        Servers.Add(new Server { Name = f[0], Host = f[1], Port = port });
                }
            }
            Got = true;
        });
    }

    /// <summary>The resource version on the device: line 1 of persistentDataPath/res_version.txt, else the build setting "res_version".</summary>
    public static string LocalVersion()
    {
        string file = Path.Combine(Application.persistentDataPath, "res_version.txt");
        if (File.Exists(file))
        {
            string[] lines = File.ReadAllLines(file);
            if (lines.Length > 0 && lines[0].Trim() != "") return lines[0].Trim();
        }
        return BuildSettings.Get("res_version");
    }
}
