// Stand-in for the Wi-Fi SD card (a device), not the card's firmware: it plays one card on
// 127.0.0.1 port 80 by serving a folder that stands for the card's SD root. The MAC comes from
// SD_WLAN/MAC.TXT and APPINFO/APPSSID/APPMODE from SD_WLAN/CONFIG, the files the writers and the
// add-card wizard use on a real card. Every answer is computed from that folder.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;

namespace CardStub
{
    public class CardServer : IDisposable
    {
        private readonly string _Root;
        private readonly HttpListener _Listener = new HttpListener();
        private string _ListedState;

        /// <summary>Card model answered by vendor.cgi?op=300 and the firmware/type of op=102.</summary>
        public string CameraType = "04";
        public string FirmwareVersion = "VWSHOFU43N";
        public string ModelType = "ESPC5";

        public CardServer(string root, string prefix = "http://127.0.0.1:80/")
        {
            _Root = Path.GetFullPath(root);
            _Listener.Prefixes.Add(prefix);
        }

        public void Start()
        {
            _Listener.Start();
            _Listener.BeginGetContext(_OnContext, null);
        }

        public void Dispose()
        {
            _Listener.Close();
        }

        private void _OnContext(IAsyncResult ar)
        {
            HttpListenerContext context;
            try
            {
                context = _Listener.EndGetContext(ar);
                _Listener.BeginGetContext(_OnContext, null);
            }
            catch (Exception)
            {
                return;
            }
            try
            {
                _Answer(context);
            }
            catch (Exception e)
            {
                _Send(context, 500, Encoding.UTF8.GetBytes(e.Message));
            }
        }

        private void _Answer(HttpListenerContext context)
        {
            string path = context.Request.Url.AbsolutePath.TrimStart('/');
            string query = Uri.UnescapeDataString(context.Request.Url.Query.TrimStart('?'));
            var args = query.Split('&').Select(p => p.Split(new[] { '=' }, 2))
                            .ToDictionary(p => p[0], p => p.Length > 1 ? p[1] : string.Empty);
            string op = args.ContainsKey("op") ? args["op"] : string.Empty;
            var config = _ReadConfig();
            string text = null;
            switch (path + "?" + op)
            {
                case "vendor.cgi?100": text = "OK"; break;
                case "vendor.cgi?102": text = string.Join(",", _Mac(), _Mac().Substring(6), FirmwareVersion, ModelType); break;
                case "vendor.cgi?207": text = _Capacity(); break;
                case "vendor.cgi?300": text = CameraType; break;
                case "vendor.cgi?301": text = "301,0,1,0,,"; break;
                case "vendor.cgi?302": text = "OK"; break;
                case "vendor.cgi?303": text = "303,,0,,"; break;
                case "vendor.cgi?304": text = "OK"; break;
                case "vendor.cgi?305":
                    text = string.Join(",", "305", config.ContainsKey("APPMODE") ? config["APPMODE"] : "0", "-40",
                                       config.ContainsKey("APPSSID") ? config["APPSSID"] : string.Empty, _Mac());
                    break;
                case "command.cgi?100": text = _List(args.ContainsKey("DIR") ? args["DIR"] : string.Empty); break;
                case "command.cgi?102": text = _State() == _ListedState ? "0" : "1"; break;
                case "command.cgi?117":
                    if (!config.ContainsKey("APPINFO") || config["APPINFO"] == string.Empty)
                    {
                        _Send(context, 400, new byte[0]);
                        return;
                    }
                    text = config["APPINFO"];
                    break;
            }
            if (text != null)
            {
                _Send(context, 200, Encoding.ASCII.GetBytes(text));
                return;
            }
            if (path == "thumbnail.cgi")
            {
                _Send(context, 200, _Thumbnail(_Local(query)));
                return;
            }
            string file = _Local(path);
            if (File.Exists(file))
            {
                _Send(context, 200, File.ReadAllBytes(file));
                return;
            }
            _Send(context, path.EndsWith(".cgi") ? 400 : 404, new byte[0]);
        }

        private static void _Send(HttpListenerContext context, int status, byte[] body)
        {
            context.Response.StatusCode = status;
            context.Response.ContentLength64 = body.Length;
            context.Response.OutputStream.Write(body, 0, body.Length);
            context.Response.Close();
        }

        private string _Local(string cardPath)
        {
            return Path.Combine(_Root, cardPath.Trim('/').Replace('/', Path.DirectorySeparatorChar));
        }

        private string _Mac()
        {
            string text = File.ReadAllText(Path.Combine(_Root, "SD_WLAN", "MAC.TXT")).Trim();
            return text.Substring(text.Length - 12).ToUpper();
        }

        private Dictionary<string, string> _ReadConfig()
        {
            var config = new Dictionary<string, string>();
            string path = Path.Combine(_Root, "SD_WLAN", "CONFIG");
            if (File.Exists(path))
            {
                foreach (var line in File.ReadAllLines(path).Where(l => l.Contains("=")))
                {
                    var pair = line.Split(new[] { '=' }, 2);
                    config[pair[0].Trim()] = pair[1].Trim();
                }
            }
            return config;
        }

        /// <summary>"used,total" in bytes: the folder's files against the disk that holds it.</summary>
        private string _Capacity()
        {
            long used = Directory.GetFiles(_Root, "*", SearchOption.AllDirectories).Sum(f => new FileInfo(f).Length);
            long total = new DriveInfo(_Root).TotalSize;
            return used + "," + total;
        }

        /// <summary>File list: "WLANSD_FILELIST", then "dir,name,size,attributes,date,time" (FAT date/time).</summary>
        private string _List(string dir)
        {
            var lines = new List<string> { "WLANSD_FILELIST" };
            string local = _Local(dir);
            string cardDir = dir.TrimEnd('/');
            foreach (var entry in new DirectoryInfo(local).GetFileSystemInfos().OrderBy(e => e.Name))
            {
                DateTime t = entry.LastWriteTime;
                int date = ((t.Year - 1980) << 9) | (t.Month << 5) | t.Day;
                int time = (t.Hour << 11) | (t.Minute << 5) | (t.Second / 2);
                bool isDir = entry is DirectoryInfo;
                lines.Add(string.Join(",", cardDir, entry.Name, isDir ? 0 : ((FileInfo)entry).Length, isDir ? 16 : 32, date, time));
            }
            _ListedState = _State();
            return string.Join("\r\n", lines) + "\r\n";
        }

        /// <summary>What has been written to the card: every file with its size and time.</summary>
        private string _State()
        {
            return string.Join("|", Directory.GetFiles(_Root, "*", SearchOption.AllDirectories).OrderBy(f => f)
                                             .Select(f => f + ":" + new FileInfo(f).Length + ":" + File.GetLastWriteTimeUtc(f).Ticks));
        }

        private static byte[] _Thumbnail(string file)
        {
            using (var image = Image.FromFile(file))
            using (var thumb = image.GetThumbnailImage(160, 120, null, IntPtr.Zero))
            using (var stream = new MemoryStream())
            {
                thumb.Save(stream, ImageFormat.Jpeg);
                return stream.ToArray();
            }
        }
    }
}
