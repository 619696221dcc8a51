/*
 * Serves a phone-facing web front end for the till over HttpListener, answering both static files
 * from an "html" folder and generated JSON. Run starts one pool thread that blocks on GetContext
 * and hands each request to another pool thread; image requests are read straight from disk, and
 * every other request goes to the responder function given to the constructor. SendResponse maps
 * the caller's IP to a configured mobile device. It then either serves HTML and JSON through
 * strHTML for GET, or runs a posted action for POST. GetAddress builds the prefix list the
 * constructor needs, and Stop must be called to end the accept loop.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Net;
using System.Threading;
using System.Text;
using System.Windows.Forms;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.IO;

namespace Kassa
{
    class WebServer
    {
        /// <summary>
        /// One listener per instance; the constructor fills its prefixes and starts it, Run reads
        /// from it, and Stop aborts and closes it.
        /// </summary>
        private readonly HttpListener _listener = new HttpListener();
        /// <summary>
        /// Produces the body text for every request that is not a png, jpg or gif; set once in the
        /// constructor and called from pool threads, so it may run for several requests at the same
        /// time.
        /// </summary>
        private readonly Func<HttpListenerRequest, string> _responderMethod;

        /// <summary>
        /// Static, so subscribers hear about client addresses from every WebServer instance; raised
        /// with a null sender.
        /// </summary>
        public static event EventHandler<HaveIPEventArgs> HaveIP;

        /// <summary>
        /// Raises HaveIP with the client address text; only the address string reaches the event
        /// arguments.
        /// </summary>
        protected static void HaveIPAddr(string strWert, bool bIPV6)
        {
            HaveIP?.Invoke(null, new HaveIPEventArgs(strWert));
        }

        private static string StripPortFromEndPoint(string endPoint)
        {
            string[] split = endPoint.Split(':');
            if (split.Length > 2)
            {
                endPoint = IPAddress.Parse(endPoint).ToString();
            }
            else if (split.Length == 2)
            {
                endPoint = split[0];
            }
            return endPoint;
        }

        public static List<string> GetAddress(int nPort, bool bIP4only = false, bool bHTTPS = false)
        {
            string prefix = (bHTTPS) ? "https:" : "http:";
            List<string> addr = new List<string>();
            // All addresses the DNS lookup of this host's own name returns, IPv4 and IPv6 mixed;
            // each one becomes a further prefix in the administrator case.
            var adapters = System.Net.Dns.GetHostEntry(Dns.GetHostName()).AddressList;
            //"http://{host_or_ip}:port"
            if (nPort != 80)
            {
                addr.Add(String.Format("{0}//localhost:{1}/kassa/", prefix, nPort));
                addr.Add(String.Format("{0}//127.0.0.1:{1}/kassa/", prefix, nPort));
                if (Useful.IsUserAnAdministrator())
                {
                    addr.Add(String.Format("{0}//{1}:{2}/kassa/", prefix, Environment.MachineName, nPort));
                    for (int i = 0; i < adapters.Length; i++)
                    {
                        if (adapters[i].ToString().IndexOf(':') >= 0)
                        {
                            if (!bIP4only)
                                addr.Add(string.Format("{0}//[{1}]:{2}/kassa/", prefix, adapters[i].ToString(), nPort));
                        }
                        else
                            addr.Add(string.Format("{0}//{1}:{2}/kassa/", prefix, adapters[i].ToString(), nPort));
                    }
                }
            }
            else
            {
                addr.Add(prefix + "//" + "localhost/kassa/");
                addr.Add(prefix + "//" + "127.0.0.1/kassa/");
                if (Useful.IsUserAnAdministrator())
                {
                    addr.Add(prefix + "//" + Environment.MachineName + "/kassa/");
                    for (int i = 0; i < adapters.Length; i++)
                    {
                        // Same IPv6 test as above, for the port-80 form without an explicit port.
                        if (adapters[i].ToString().IndexOf(':') >= 0)
                        {
                            if (!bIP4only)
                                addr.Add(string.Format("{0}//[{1}]/kassa/", prefix, adapters[i].ToString()));
                        }
                        else
                            addr.Add(string.Format("{0}//{1}/kassa/", prefix, adapters[i].ToString()));
                    }
                }
            }
            return addr;
        }

        /// <summary>
        /// Reports the live state of the listener; becomes false after Stop, which also ends the
        /// accept loop in Run.
        /// </summary>
        public bool IsListening
        {
            get
            {
                if (_listener == null)
                    return false;
                return _listener.IsListening;
            }
        }

        /// <summary>
        /// Registers each prefix and starts the listener immediately, so the object is already
        /// accepting connections at the OS level before Run begins handing requests out.
        /// HttpListener.IsSupported, a non-empty prefix array and a responder are all required up
        /// front.
        /// </summary>
        public WebServer(string[] prefixes, Func<HttpListenerRequest, string> method)
        {
            if (!HttpListener.IsSupported)
                throw new NotSupportedException(
                                                                                        "Needs Windows XP SP2, Server 2003 or later.");

            // URI prefixes are required, for example 
            // "http://+:80/Temporary_Listen_Addresses/".
            if (prefixes == null || prefixes.Length == 0)
                throw new ArgumentException("prefixes");

            // A responder method is required
            if (method == null)
                throw new ArgumentException("method");

            // A prefix the listener rejects is logged with its text and skipped, so one bad
            // address from GetAddress does not stop the others from being registered.
            foreach (string s in prefixes)
            {
                try
                {
                    _listener.Prefixes.Add(s);
                }
                catch (Exception ex)
                {
                    Globals.KassaLog.Error(ex.Message + " " + s);
                }
            }

            _responderMethod = method;
            _listener.Start();
        }

        /// <summary>
        /// Same as the main constructor, with the prefixes given as trailing arguments.
        /// </summary>
        public WebServer(Func<HttpListenerRequest, string> method, params string[] prefixes) : this(prefixes, method)
        { }

        /// <summary>
        /// Maps a request URL to a file path under the html folder next to the executable, or under
        /// the data folder's html folder when that one is missing. For "/kassa/img/logo.png" the
        /// leading "/kassa" is cut, giving "/img/logo.png", and slashes become directory
        /// separators. The leading separator is then dropped, yielding "html\img\logo.png". Any
        /// query string stays attached; the caller strips it.
        /// </summary>
        private string fromRawUrl(string rawUrl)
        {
            string dir = Path.GetDirectoryName(Application.ExecutablePath);
            string htmlDir = Path.Combine(dir, "html" + Path.DirectorySeparatorChar);
            if (!Directory.Exists(htmlDir))
            {
                string stammDir = Globals.ActualStammPath;
                htmlDir = Path.Combine(stammDir, "html" + Path.DirectorySeparatorChar);
            }
            // Only a "/kassa" at the very start is cut; elsewhere the following Replace removes
            // any "kassa/" segments.
            int nLen = rawUrl.IndexOf("/kassa");
            if (nLen == 0)
            {
                rawUrl = rawUrl.Substring(nLen + 6);
            }
            string filename = rawUrl.Replace("kassa/", "").Replace('/', Path.DirectorySeparatorChar);
            if (filename.StartsWith(Path.DirectorySeparatorChar.ToString()))
            {
                filename = filename.Substring(1);
            }
            string reqFile = Path.Combine(htmlDir, filename);
            // A path that resolves outside the html folder is replaced by the folder itself. That
            // path is a directory, not a file, so the image branch in Run finds no file and sends
            // an empty body.
            return IsInHtmlDir(reqFile, htmlDir) ? reqFile : htmlDir;
        }

        /// <summary>
        /// Cuts the path at the first '?' so the query part does not take part in path resolution.
        /// It then resolves both paths to full form and checks by prefix, ignoring case, that the
        /// file lies under the html folder. A "..\" that climbs out therefore fails the test.
        /// </summary>
        private static bool IsInHtmlDir(string path, string htmlDir)
        {
            int nQuery = path.IndexOf('?');
            string fullPath = Path.GetFullPath(nQuery >= 0 ? path.Substring(0, nQuery) : path);
            return fullPath.StartsWith(Path.GetFullPath(htmlDir), StringComparison.OrdinalIgnoreCase);
        }
        /// <summary>
        /// Returns at once. The loop runs on a pool thread, and each GetContext call blocks until a
        /// request arrives, so one request at a time is accepted while handling runs in parallel.
        /// When Stop aborts the listener, GetContext throws, the outer catch swallows it, and the
        /// loop ends.
        /// </summary>
        public void Run()
        {
            ThreadPool.QueueUserWorkItem((o) =>
            {
                Console.WriteLine("Webserver running...");
                try
                {
                    while (_listener.IsListening)
                    {
                        // The context from GetContext is passed as the work-item state, so each
                        // request is handled on its own pool thread with its own context.
                        ThreadPool.QueueUserWorkItem((c) =>
                        {
                            var ctx = c as HttpListenerContext;
                            string reqFilePath = "";
                            try
                            {
                                // The URL is lowercased before mapping, so the extension checks
                                // below only need to look for lower-case ".png", ".jpg" and
                                // ".gif".
                                reqFilePath = fromRawUrl(ctx.Request.RawUrl.ToLower());

                                // Cuts the query string off the mapped path so File.Exists and the
                                // extension tests see only the file name.
                                int idx = reqFilePath.IndexOf("?");
                                if (idx > 0)
                                {
                                    string[] param = reqFilePath.Substring(idx + 1).Split('&');
                                    reqFilePath = reqFilePath.Substring(0, idx);
                                }
                                // Extensions are found by substring anywhere in the path, not only
                                // at its end. A missing image gets no body, and the finally block
                                // closes the response with the default status.
                                if (reqFilePath.Contains(".png") || reqFilePath.Contains(".jpg") || reqFilePath.Contains(".gif"))
                                {
                                    if (File.Exists(reqFilePath))
                                    {
                                        var buffer = File.ReadAllBytes(reqFilePath);
                                        if (reqFilePath.Contains(".png"))
                                            ctx.Response.ContentType = "image/png";
                                        // The checks are independent, so the last matching
                                        // extension in this order decides the content type.
                                        if (reqFilePath.Contains(".jpg"))
                                            ctx.Response.ContentType = "image/jpg";
                                        if (reqFilePath.Contains(".gif"))
                                            ctx.Response.ContentType = "image/gif";
                                        ctx.Response.ContentLength64 = buffer.Length;
                                        ctx.Response.OutputStream.Write(buffer, 0, buffer.Length);
                                    }
                                }
                                else
                                {
                                    // Everything else, including HTML pages and the JSON
                                    // endpoints, goes through the responder; the response is
                                    // always UTF-8 encoded.
                                    string rstr = _responderMethod(ctx.Request);
                                    var buf = Encoding.UTF8.GetBytes(rstr);

                                    // JSON is declared when the path names something that is not
                                    // an existing file and not an .htm page, such as
                                    // "/kassa/startup", or when it contains ".json". A bare
                                    // "/kassa/" has an empty file name and keeps the listener's
                                    // default content type.
                                    if ((!File.Exists(reqFilePath) && Path.GetFileName(reqFilePath).Length > 0 && !reqFilePath.Contains(".htm")) || reqFilePath.Contains(".json"))
                                    {
                                        ctx.Response.ContentType = "application/json";
                                    }
                                    ctx.Response.ContentLength64 = buf.Length;
                                    ctx.Response.OutputStream.Write(buf, 0, buf.Length);
                                }
                            }
                            catch (Exception ex) // suppress any exceptions
                            {
                                // Any failure while building or writing a response is only written
                                // to the console; the finally block still closes the output stream
                                // so the client is not left waiting.
                                Console.Write(ex.Message);
                            }
                            finally
                            {
                                // always close the stream
                                ctx.Response.OutputStream.Close();
                            }
                        }, _listener.GetContext());
                    }
                }
                catch
                {
                } // suppress any exceptions
            });
        }

        /// <summary>
        /// Abort drops pending requests and Close releases the listener; both are inside one try so
        /// an error from either is ignored. After this, IsListening is false and the Run loop exits
        /// on its next GetContext.
        /// </summary>
        public void Stop()
        {
            try
            {
                if (_listener != null)
                    _listener.Abort();
                if (_listener != null)
                    _listener.Close();
            }
            catch (Exception)
            { }
        }

        /// <summary>
        /// Builds the not-found JSON with a timestamp, the URL, the looked-up file, the product
        /// version and the executable path. Every backslash is doubled at the end so Windows paths
        /// such as "C:\Kassa\html" become valid JSON escapes "C:\\Kassa\\html".
        /// </summary>
        private static string DefaultJson(string strUrl, string strPath)
        {
            return (String.Format("{{\"Fehler\":\"{0} Datei nicht gefunden\",", DateTime.Now) +
                   "\"URL\":\"" + strUrl + "\"," +
                   "\"Datei\":\"" + strPath + "\"," +
                   "\"Version\":\"Die Kassa " + Application.ProductVersion + "\"," +
                   "\"Kassa\":\"" + Application.ExecutablePath + "\"}").Replace("\\", @"\\");
        }

        /// <summary>
        /// HTML page returned when a URL is outside "/kassa", outside the html folder, or when
        /// SendResponse fails or sees a method other than GET or POST.
        /// </summary>
        private static string DefaultResult(string strUrl)
        {
            return String.Format("<html><body>{0} die URL: {1} wurde nicht gefunden</br><h1>Die Kassa</h1></br>" +
                "Version: {2}</br>" +
                "Datei: {3}</body></html>", DateTime.Now, strUrl, Application.ProductVersion, Application.ExecutablePath);
        }

        /// <summary>
        /// HTML page returned when the calling address cannot be matched to an enabled mobile
        /// device.
        /// </summary>
        private static string DefaultErr(string strIP)
        {
            return String.Format("<html><body>{0} das Endger&auml;t ist nicht angemeldet: {1}</br><h1>Die Kassa</h1></br>" +
                "Version: {2}</br>" +
                "Datei: {3}</body></html>", DateTime.Now, strIP, Application.ProductVersion, Application.ExecutablePath);
        }

        /// <summary>
        /// Finds the mobile device record for a caller in two passes over at most Stamm.MAXMOBILE
        /// entries. First an exact IP match is sought; a match that is disabled or not marked
        /// existing stops the search with an error text. Otherwise the first enabled device whose
        /// stored IP starts with "x" or "*" is taken, a wildcard slot any new address may use.
        /// strErr is empty on success.
        /// </summary>
        static StammMobile getMobileFromIP(string strIP, int index, out string strErr)
        {
            strErr = "";
            List<IStamm> listMob = Globals.StammDaten.getIStammDaten("Mobile");
         
            if (listMob == null || listMob.Count == 0)
            {
                strErr = "Keine Handys definiert";
                return null;
            }

            // The bound uses both MAXMOBILE and the list length, so a short list and an oversized
            // list are both handled.
            for (int i = 0; i < Stamm.MAXMOBILE && i < listMob.Count; i++)
            {
                StammMobile mob = listMob[i] as StammMobile;
                if (mob == null)
                    continue;
                if (mob.strIP != StripPortFromEndPoint(strIP))
                    continue;

                if (mob.Enable == false || mob.Exist == false)
                {
                    // When both flags are false the second assignment wins, so the reported error
                    // is the "existiert nicht" text.
                    if (mob.Enable == false)
                        strErr = "Handy nicht enabled";
                    if (mob.Exist == false)
                        strErr = "Handy Flag: existiert nicht";
                    return null;
                }
                return mob;
            }
            //wenn die IP nicht gefunden wurde dann ersten wird der erste freie (mit X *) angemeldet
            for (int i = 0; i < Stamm.MAXMOBILE && i < listMob.Count; i++)
            {
                // A positive index from the "i" query parameter is 1-based and restricts the
                // wildcard search to that single slot: i=3 only considers listMob[2]. An index of
                // 0 means any wildcard slot.
                if (index > 0 && index != i + 1)
                    continue;
                StammMobile mob = listMob[i] as StammMobile;
                if (mob == null)
                    continue;
                if (mob.Enable == false || mob.Exist == false)
                    continue;

                if (mob.strIP.StartsWith("x", StringComparison.InvariantCultureIgnoreCase) || mob.strIP.StartsWith("*", StringComparison.InvariantCultureIgnoreCase))
                {
                    return mob;
                }
            }
            strErr = "Handy nicht gefunden";
            return null;
        }

        private static string GetMacAddress()
        {
            string physicalAddress = String.Empty;
            long nBestSpeed = -1;
            foreach (NetworkInterface nic in NetworkInterface.GetAllNetworkInterfaces())
            {
                physicalAddress = physicalAddress + "Found MAC Address: " + nic.GetPhysicalAddress()?.ToString() + "\n Type: " + nic.NetworkInterfaceType.ToString() + "\n";
                string address = nic.GetPhysicalAddress().ToString();
                if ((nic.Speed > nBestSpeed) && (!string.IsNullOrEmpty(address)) && (address.Length >= 12))
                {
                    physicalAddress = physicalAddress + "New Max Speed = " + nic.Speed.ToString() + ", MAC: " + address + "\n";
                    nBestSpeed = nic.Speed;
                }
            }
            return physicalAddress;
        }

        /// <summary>
        /// Handles one request for the listener: the caller's IP selects a mobile device, GET is
        /// answered from strHTML, and POST runs a posted action. Requests from an unknown or
        /// disabled device get the DefaultErr page and are logged. Exceptions are written to the
        /// console and answered with DefaultResult, as are methods other than GET and POST.
        /// </summary>
        public static string SendResponse(HttpListenerRequest request)
        {
            try
            {
                string strIP = request.RemoteEndPoint.Address.ToString();
                if (request.HttpMethod == "GET")
                {
                    // Only GET requests raise HaveIP, so listeners see the address of each page or
                    // JSON load but not of posted actions.
                    HaveIPAddr(strIP, request.RemoteEndPoint.AddressFamily == AddressFamily.InterNetworkV6);
                }
                int index = 0;
                {
                    // "i" is optional; when it is missing or not a number, index stays 0 and any
                    // wildcard slot may be used.
                    if (request.QueryString.AllKeys.Contains("i"))
                    {
                        int.TryParse(request.QueryString["i"], out index);
                    }
                }
                string strErr;
                StammMobile mob = getMobileFromIP(strIP, index, out strErr);
                if (mob == null)
                {
                    Globals.KassaLog.Error(string.Format("WEB-Request - StammMobile: {0}\nVon: {1}\n{2}:  {3}", strErr, StripPortFromEndPoint(strIP), request.HttpMethod, request.Url));

                    return DefaultErr(strIP);
                }

                if (request.HttpMethod == "GET")
                {
                    // The URL is lowercased, which is why strHTML compares endpoint names without
                    // regard to case.
                    string strError = strHTML(request.RawUrl.ToLower(), mob);
                    if (Globals.StammDaten.getStammSystem(StammSystem.Key.Mobile, false).mobile.bHTTPS)
                        strError = strError.Replace("http:///", "https:///");

                    if (request.RawUrl.EndsWith("manifest.json"))
                        strError = strError.Replace("///", "//" + request.UserHostAddress + "/");

                    return strError;
                }
                else
                if (request.HttpMethod == "POST")
                {
                    string text;
                    // Reads the posted body in the encoding the request declares, then lets
                    // KassaAktion parse it for this device, execute it, and serialise its result
                    // back to JSON as the response.
                    using (StreamReader reader = new StreamReader(
                        request.InputStream, request.ContentEncoding))
                    {
                        text = reader.ReadToEnd();

                        KassaAktion ka = new KassaAktion();
                        ka.FromJSONString(text, mob);
                        // Marks the action as coming from mobile device N, 1-based: a device with
                        // Index 0 produces "++M1".
                        ka.VK = string.Format("++M{0}", mob.Index + 1);
                        ka.DoAktion();
                        text = ka.ToJSONString();
                    }
                    return text;
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error: {0}", ex.Message);
            }
            return DefaultResult(request.RawUrl.ToLower());
        }

        /// <summary>
        /// Converts a point size into a CSS vmax string by taking the whole sevenths as the integer
        /// part and the remainder as the single decimal digit. 14 gives "2.0vmax", 10 gives
        /// "1.3vmax", and 17.5 gives "2.3vmax" because the remainder 3.5 is truncated to 3.
        /// </summary>
        private static string FontSize(Font font)
        {
            int sizeY = (int)(font.Size / 7.0);
            int sizeX = (int)(font.Size % 7.0);
            return string.Format("{0}.{1}vmax", sizeY, sizeX);
        }

        /// <summary>
        /// Formats red, green and blue as a six-digit upper-case hex CSS colour, for example
        /// (255,128,0) to "#FF8000"; alpha is dropped.
        /// </summary>
        private static string toHtmlColor(Color color)
        {
            return string.Format("#{0:X2}{1:X2}{2:X2}", color.R, color.G, color.B);
        }

        /// <summary>
        /// Answers a GET for a device. An existing file under the html folder is returned as text,
        /// and an empty path serves kassa.html. Otherwise the first path segment selects a JSON
        /// endpoint: Startup, Logon, Version, Seiten or Tasten. Anything unmatched falls through to
        /// DefaultJson. The URL must already be lowercased and still carry its query string, which
        /// the Logon and Tasten endpoints read.
        /// </summary>
        private static string strHTML(string rawUrl, StammMobile mob)
        {
            string dir = Path.GetDirectoryName(Application.ExecutablePath);
            string htmlDir = Path.Combine(dir, "html" + Path.DirectorySeparatorChar);
            if (!Directory.Exists(htmlDir))
            {
                string stammDir = Globals.ActualStammPath;
                htmlDir = Path.Combine(stammDir, "html" + Path.DirectorySeparatorChar);
            }

            // Unlike fromRawUrl, every "/kassa/" and every "kassa\" segment is removed, so
            // "/kassa/startup?x=1" becomes "startup?x=1", which the endpoint checks below match by
            // prefix.
            string filename = rawUrl.Replace("/kassa/", "").Replace('/', Path.DirectorySeparatorChar);
            filename = filename.Replace("kassa" + Path.DirectorySeparatorChar, "");
            if (filename.StartsWith(Path.DirectorySeparatorChar.ToString()))
            {
                filename = filename.Substring(1);
            }
            string rawFile = Path.Combine(htmlDir, filename);
            // The containment check comes before anything is read, so a path climbing out of the
            // html folder gets the generic not-found page instead of a file.
            if (!IsInHtmlDir(rawFile, htmlDir))
                return DefaultResult(rawUrl);

            if (!rawUrl.StartsWith("/kassa", StringComparison.InvariantCultureIgnoreCase))
            {
                return DefaultResult(rawUrl);
            }
            {
                // "/kassa/" leaves an empty name and serves the main page kassa.html from the html
                // folder.
                if (filename.Length == 0 || filename.StartsWith(".html", StringComparison.InvariantCultureIgnoreCase))
                {
                    rawFile = Path.Combine(htmlDir, "kassa.html");
                    if (File.Exists(rawFile))
                        return File.ReadAllText(rawFile);
                }
            }

            // Any other existing file, such as a script or stylesheet, is returned as text; only
            // when no file matches are the JSON endpoints tried.
            if (File.Exists(rawFile))
                return File.ReadAllText(rawFile);

            // Startup returns one JSON object with page settings, logon requirements, the device's
            // signed-on operator, and the colours and fonts of the display, training and
            // receipt-list layouts. Each JSON_KeyValue call is given the character that follows
            // the pair, a comma for all entries but the last, which closes the object with '}'.
            if (filename.StartsWith("Startup", StringComparison.InvariantCultureIgnoreCase))
            {
                string strError = "OK";


                string strReturn = "{\r\n";
                strReturn += helper.JSON_KeyValue("request", "Startup", ',');
                strReturn += helper.JSON_KeyValue("SeiteAnzahl", Globals.StammDaten.getStammSystemValue(StammSystem.Key.SeiteAnzLocal, true), ',');
                strReturn += helper.JSON_KeyValue("SeiteTabVorh", Globals.StammDaten.getStammSystemValue(StammSystem.Key.SeiteTabVorhLocal, true) != 0, ',');
                strReturn += helper.JSON_KeyValue("SeiteStart", Globals.StammDaten.getStammSystemValue(StammSystem.Key.SeiteStartLocal, true), ',');
                strReturn += helper.JSON_KeyValue("TabHoehe", Globals.StammDaten.getStammSystemValue(StammSystem.Key.TabHoehe, true), ',');
                strReturn += helper.JSON_KeyValue("SeiteTabLinks", Globals.StammDaten.getStammSystemValue(StammSystem.Key.SeiteTabLinksLocal, true) != 0, ',');

                strReturn += helper.JSON_KeyValue("AnmeldePflicht", !string.IsNullOrEmpty(Globals.StammDaten.BonPWD), ',');
                strReturn += helper.JSON_KeyValue("BedPflicht", Globals.StammDaten.getStammSystemValue(StammSystem.Key.KellPflicht, false) != 0, ',');

                // A device with a stored operator number reports that operator's name. If the
                // number no longer exists, the name is empty and "ret" carries the error text
                // instead of "OK".
                if (mob.Bediener > 0)
                {
                    strReturn += helper.JSON_KeyValue("BedNum", mob.Bediener, ',');
                    StammBediener kel = Globals.StammDaten.getStammKellner(mob.Bediener, false, true);
                    if (kel != null)
                    {
                        strReturn += helper.JSON_KeyValue("BedNam", kel.Display, ',');
                    }
                    else
                    {
                        strReturn += helper.JSON_KeyValue("BedNam", "", ',');
                        strError = string.Format("Fehler: Bediener {0} nicht vorhanden", mob.Bediener);
                    }
                }
                else
                {
                    strReturn += helper.JSON_KeyValue("BedNum", 0, ',');
                    strReturn += helper.JSON_KeyValue("BedNam", "", ',');
                }

                StammSystem lay = Globals.StammDaten.getStammSystem(StammSystem.Key.BackColor, true);
                strReturn += helper.JSON_KeyValue("Border", toHtmlColor(lay.ctrlColor.Border), ',');
                strReturn += helper.JSON_KeyValue("BackGround", toHtmlColor(lay.ctrlColor.BackGround), ',');
                strReturn += helper.JSON_KeyValue("Color", toHtmlColor(lay.ctrlColor.ForeGround), ',');

                lay = Globals.StammDaten.getStammSystem(StammSystem.Key.DisplayLayout, true);
                // The font is fetched with 900 as the third argument and reused for the
                // receipt-list font entries further down.
                Font fon = Globals.StammDaten.getStammFont(lay.ctrlColor.nFont, true, 900);
                strReturn += helper.JSON_KeyValue("DisplayFontFam", fon.Name, ',');
                strReturn += helper.JSON_KeyValue("DisplayFontSize", FontSize(fon), ',');
                strReturn += helper.JSON_KeyValue("DisplayBorder", toHtmlColor(lay.ctrlColor.Border), ',');
                strReturn += helper.JSON_KeyValue("DisplayBackground", toHtmlColor(lay.ctrlColor.BackGround), ',');
                strReturn += helper.JSON_KeyValue("DisplayColor", toHtmlColor(lay.ctrlColor.ForeGround), ',');

                lay = Globals.StammDaten.getStammSystem(StammSystem.Key.TrainingLayout, true);
                strReturn += helper.JSON_KeyValue("TrainingBorder", toHtmlColor(lay.ctrlColor.Border), ',');
                strReturn += helper.JSON_KeyValue("TrainingBackground", toHtmlColor(lay.ctrlColor.BackGround), ',');
                strReturn += helper.JSON_KeyValue("TrainingColor", toHtmlColor(lay.ctrlColor.ForeGround), ',');

                lay = Globals.StammDaten.getStammSystem(StammSystem.Key.BonListLayout, true);
                strReturn += helper.JSON_KeyValue("BonListeFontFam", fon.Name, ',');
                strReturn += helper.JSON_KeyValue("BonListeFontSize", FontSize(fon), ',');
                strReturn += helper.JSON_KeyValue("BonListeBorder", toHtmlColor(lay.ctrlColor.Border), ',');
                strReturn += helper.JSON_KeyValue("BonListeBackground", toHtmlColor(lay.ctrlColor.BackGround), ',');
                strReturn += helper.JSON_KeyValue("BonListeColor", toHtmlColor(lay.ctrlColor.ForeGround), ',');

                lay = Globals.StammDaten.getStammSystem(StammSystem.Key.BonListLayoutFertig, true);
                strReturn += helper.JSON_KeyValue("BonListeFertigBorder", toHtmlColor(lay.ctrlColor.Border), ',');
                strReturn += helper.JSON_KeyValue("BonListeFertigBackground", toHtmlColor(lay.ctrlColor.BackGround), ',');
                strReturn += helper.JSON_KeyValue("BonListeFertigColor", toHtmlColor(lay.ctrlColor.ForeGround), ',');

                lay = Globals.StammDaten.getStammSystem(StammSystem.Key.BonListSelLayout, true);
                strReturn += helper.JSON_KeyValue("BonListeSelectBorder", toHtmlColor(lay.ctrlColor.Border), ',');
                strReturn += helper.JSON_KeyValue("BonListeSelectBackground", toHtmlColor(lay.ctrlColor.BackGround), ',');
                strReturn += helper.JSON_KeyValue("BonListeSelectColor", toHtmlColor(lay.ctrlColor.ForeGround), ',');

                strReturn += helper.JSON_KeyValue("BonListEinzelPreis", Globals.StammDaten.BonListEinzelPreis, ',');

                strReturn += helper.JSON_KeyValue("ret", strError, '}');

                return strReturn;
            }
            else if (filename.StartsWith("Logon", StringComparison.InvariantCultureIgnoreCase))
            {
                string strReturn = "{\r\n";
                strReturn += helper.JSON_KeyValue("request", "Logon", ',');

                // The "pin=" search must find a position after the endpoint name; a URL without it
                // gets the "kein PIN" answer.
                int nPar = filename.IndexOf("pin=");
                if (nPar > 0)
                {
                    int kel = Globals.StammDaten.getKellnerFromPassword(filename.Substring(nPar + 4), false, true);
                    if (kel < 0)
                    {
                        strReturn += helper.JSON_KeyValue("ret", "fehler", ',');
                        strReturn += helper.JSON_KeyValue("BedNam", "", ',');
                        strReturn += helper.JSON_KeyValue("BedNum", 0, ',');
                        strReturn += helper.JSON_KeyValue("meldung", "ungültiger PIN", '}');
                    }
                    else
                    {
                        StammBediener b = Globals.StammDaten.getStammKellner(kel, false, true);
                        if (b != null)
                        {
                            strReturn += helper.JSON_KeyValue("ret", "OK", ',');
                            strReturn += helper.JSON_KeyValue("BedNam", b.Display, ',');
                            strReturn += helper.JSON_KeyValue("BedNum", kel, ',');
                            strReturn += helper.JSON_KeyValue("meldung", string.Format("{0} {1}", b.Display, kel), '}');
                        }
                        else
                        {
                            strReturn += helper.JSON_KeyValue("ret", "fehler", ',');
                            strReturn += helper.JSON_KeyValue("BedNam", "", ',');
                            strReturn += helper.JSON_KeyValue("BedNum", kel, ',');
                            strReturn += helper.JSON_KeyValue("meldung", string.Format("Bediener {0} nicht vorhanden", kel), '}');
                        }
                    }
                }
                else
                {
                    strReturn += helper.JSON_KeyValue("ret", "fehler", ',');
                    strReturn += helper.JSON_KeyValue("BedNam", "", ',');
                    strReturn += helper.JSON_KeyValue("BedNum", 0, ',');
                    strReturn += helper.JSON_KeyValue("meldung", "kein PIN", '}');
                }
                return strReturn;
            }
            else if (filename.StartsWith("Version", StringComparison.InvariantCultureIgnoreCase))
            {
                // Reports the product name and version, the executable's last write time formatted
                // as day, month, year and minutes, and the machine name.
                DateTime dt = File.GetLastWriteTime(Application.ExecutablePath);
                string date = dt.ToString("dd.MM.yyyy HH:mm");
                return "{\r\n" + helper.JSON_KeyValue("request", "Version", ',') +
                                helper.JSON_KeyValue("name", Application.ProductName, ',') +
                    helper.JSON_KeyValue("version", Application.ProductVersion, ',') +
                    helper.JSON_KeyValue("datum", date, ',') +
                    helper.JSON_KeyValue("workstation", Environment.MachineName, '}');
            }
            else if (filename.StartsWith("Seiten", StringComparison.InvariantCultureIgnoreCase))
            {
                StammSystem lay = Globals.StammDaten.getStammSystem(StammSystem.Key.BackColor, true);
                string strReturn = "{\r\n";
                strReturn += helper.JSON_KeyValue("request", "Seiten", ',');

                strReturn += helper.JSON_KeyValue("MaxZeilen", Stamm.PLUVERTICAL, ',');
                strReturn += helper.JSON_KeyValue("MaxSpalten", Stamm.PLUHORIZONTAL, ',');
                strReturn += "\"Seiten\":[";
                string seiteString = "";
                foreach (IStamm p in Globals.StammDaten.getIStammDaten(StammSeite.strSectionMobile))
                {
                    if (!p.Exist)
                        continue;
                    StammSeite seite = p as StammSeite;
                    if (seite == null)
                        continue;
                    Font fon = Globals.StammDaten.getStammFont(seite.nFont, true, 900);
                    seiteString += "{";
                    seiteString += helper.JSON_KeyValue("index", seite.Index, ',');
                    seiteString += helper.JSON_KeyValue("Enable", seite.Enable, ',');

                    seiteString += helper.JSON_KeyValue("FontFam", fon.Name, ',');
                    seiteString += helper.JSON_KeyValue("FontSize", FontSize(fon), ',');
                    seiteString += helper.JSON_KeyValue("Zeilen", seite.Size.Height, ',');
                    seiteString += helper.JSON_KeyValue("Spalten", seite.Size.Width, ',');

                    seiteString += helper.JSON_KeyValue("BackColor", toHtmlColor(seite.Enable ? seite.BackColor : lay.ctrlColor.BackGround), ',');
                    seiteString += helper.JSON_KeyValue("Color", toHtmlColor(seite.Enable ? seite.ForeColor : SystemColors.GrayText), ',');

                    seiteString += helper.JSON_KeyValue("Text", seite.Text, ',');

                    seiteString += helper.JSON_KeyValue("TastOff", seite.TastOff, ',');
                    seiteString += helper.JSON_KeyValue("FullScreen", seite.FullScreen, ',');
                    seiteString += helper.JSON_KeyValue("TastClose", seite.TastClose, ',');
                    seiteString += helper.JSON_KeyValue("Liste", seite.Liste, ',');
                    seiteString += helper.JSON_KeyValue("Bild", "", '}');
                    seiteString += ",";
                }
                // Removes the comma left after the final page; with no pages the string is empty
                // and nothing is removed.
                if (seiteString.Length > 1)
                    seiteString = seiteString.Remove(seiteString.Length - 1);
                strReturn += seiteString;
                strReturn += "]}";
                return strReturn;
            }
            else if (filename.StartsWith("Tasten", StringComparison.InvariantCultureIgnoreCase))
            {
                try
                {
                    // Open-receipt data per area is fetched once and passed to every TasteToJson
                    // call, where area keys use it for their colours and text.
                    List<BereichBed>[] Bereiche = Globals.OffeneBons.getAllBereichNum();

                    string strSeite;
                    UrlHelper.TryGetUrlParameter(filename, "seite", out strSeite);

                    int nTaste;
                    UrlHelper.TryGetUrlParameter<int>(filename, "taste", out nTaste);

                    int nBed;
                    UrlHelper.TryGetUrlParameter<int>(filename, "bed", out nBed);

                    int nPreisEbene;
                    UrlHelper.TryGetUrlParameter<int>(filename, "preis", out nPreisEbene);

                    string strPreisArt;
                    UrlHelper.TryGetUrlParameter(filename, "preisArt", out strPreisArt);
                    // An absent "preisArt" keeps normal pricing; a given value must be a PreisArt
                    // member name or Enum.Parse throws and the catch below logs it.
                    PreisArt preisArt = PreisArt.normal;
                    if (!string.IsNullOrEmpty(strPreisArt))
                        preisArt = (PreisArt)Enum.Parse(typeof(PreisArt), strPreisArt);

                    bool bHausKellner = false;
                    StammBediener kel = Globals.StammDaten.getStammKellner(nBed, false, true);
                    if (!StammBediener.IsNullOrEmpty(kel))
                    {
                        bHausKellner = kel.KB_HAUS;
                        // An operator with a non-zero price level overrides the level from the URL
                        // unless KB_PREISEBENE_FIX is set. For example operator 2 with level 3 and
                        // KB_PREIS_EXKLUSIV gives level 3 with fixexclusiv, and the schedule below
                        // is then skipped because the level is no longer 0.
                        if (kel.PreisEbene != 0 && !kel.KB_PREISEBENE_FIX)
                        {
                            nPreisEbene = kel.PreisEbene;
                            preisArt = kel.KB_PREIS_EXKLUSIV ? PreisArt.fixexclusiv : PreisArt.fixiert;
                        }
                    }
                    // Only when no level has been set yet, and the operator is not a house
                    // operator, does the current price schedule supply the level and whether it is
                    // exclusive.
                    if (nPreisEbene == 0 && !bHausKellner)
                    {
                        if (kel == null || !kel.KB_PREISEBENE_FIX)
                        {
                            StammSchedule sche = StammSchedule.Preis(Globals.StammDaten);
                            if (sche != null)
                            {
                                nPreisEbene = sche.PreisEbene;
                                preisArt = sche.Exklusiv ? PreisArt.exclusiv : PreisArt.normal;
                            }
                        }
                    }


                    // "taste" is 1-based: taste=5 reads key index 4. A missing, disabled or
                    // non-existing key yields an empty response rather than JSON.
                    if (nTaste > 0)
                    {
                        StammTaste taste = Globals.StammDaten.getStammTaste(nTaste - 1, true, false);
                        if (taste == null || !taste.Enable || !taste.Exist)
                            return "";

                        return TasteToJson(taste, Bereiche, nPreisEbene, preisArt, nBed);
                    }

                    bool bZiffer = true;
                    int nSeite = -1;
                    if (!string.IsNullOrEmpty(strSeite) && !strSeite.Equals("z", StringComparison.InvariantCultureIgnoreCase) && int.TryParse(strSeite, out nSeite))
                    {
                        bZiffer = false;
                    }
                    string strReturn = "{\r\n";
                    strReturn += helper.JSON_KeyValue("request", "Tasten", ',');

                    if (bZiffer)
                    {
                        strReturn += helper.JSON_KeyValue("MaxZeilen", Stamm.KEYVERTICAL, ',');
                        strReturn += helper.JSON_KeyValue("MaxSpalten", Stamm.KEYHORIZONTAL, ',');
                        strReturn += helper.JSON_KeyValue("Zeilen", Globals.StammDaten.getStammSystemValue(StammSystem.Key.AnzZiff_Ylocal, true), ',');
                        strReturn += helper.JSON_KeyValue("Spalten", Globals.StammDaten.getStammSystemValue(StammSystem.Key.AnzZiff_Xlocal, true), ',');


                        strReturn += helper.JSON_KeyValue("Offset", 0, ',');
                        strReturn += helper.JSON_KeyValue("FullScreen", false, ',');
                        strReturn += helper.JSON_KeyValue("TastClose", false, ',');
                        strReturn += helper.JSON_KeyValue("Liste", false, ',');

                        // The digit keypad takes its row and column counts from the local system
                        // settings. It lists every existing key in the mobile keypad section
                        // without any position filter.
                        StammTaste tastenTypes = new StammTaste(0, bZiffer);
                        List<IStamm> gls = Globals.StammDaten.getIStammDaten(tastenTypes.Section(LayoutFilter.mobile));
                        strReturn += "\"Tasten\":[";
                        foreach (IStamm p in gls)
                        {
                            if (!p.Exist)
                                continue;
                            StammTaste std = p as StammTaste;
                            if (std == null)
                                continue;
                            strReturn = strReturn + TasteToJson(std, Bereiche, nPreisEbene, preisArt, nBed) + ",";
                        }
                    }
                    else
                    {
                        // For an article page the page's width and key offset define which keys
                        // belong to it. If the page is not found, width stays 0 and the row test
                        // below matches no key.
                        int width = 0;
                        int offset = 0;
                        if (nSeite >= 0)
                        {
                            StammSeite seite = Globals.StammDaten.getIStammElement(StammSeite.strSectionMobile, nSeite, false, false) as StammSeite;
                            if (seite != null)
                            {
                                width = seite.Size.Width;
                                offset = seite.TastOff;
                                strReturn += helper.JSON_KeyValue("MaxZeilen", Stamm.PLUVERTICAL, ',');
                                strReturn += helper.JSON_KeyValue("MaxSpalten", Stamm.PLUHORIZONTAL, ',');
                                strReturn += helper.JSON_KeyValue("Zeilen", seite.Size.Height, ',');
                                strReturn += helper.JSON_KeyValue("Spalten", seite.Size.Width, ',');
                                strReturn += helper.JSON_KeyValue("Offset", seite.TastOff, ',');
                                strReturn += helper.JSON_KeyValue("FullScreen", seite.FullScreen, ',');
                                strReturn += helper.JSON_KeyValue("TastClose", seite.TastClose, ',');
                                strReturn += helper.JSON_KeyValue("Liste", seite.Liste, ',');
                            }
                        }
                        StammTaste tastenTypes = new StammTaste(0, false);
                        List<IStamm> gls = Globals.StammDaten.getIStammDaten(tastenTypes.Section(LayoutFilter.mobile));
                        strReturn += "\"Tasten\":[";
                        foreach (IStamm p in gls)
                        {
                            if (!p.Exist)
                                continue;
                            StammTaste std = p as StammTaste;
                            if (std == null)
                                continue;
                            // Keys before the page's offset belong to earlier pages. The loop
                            // stops at the first key past the page's block of PLUVERTICAL times
                            // PLUHORIZONTAL slots, so the section is expected in ascending Index
                            // order.
                            if (std.Index < offset)
                                continue;
                            if (std.Index >= offset + Stamm.PLUVERTICAL * Stamm.PLUHORIZONTAL)
                                break;
                            bool bFound = false;
                            // Finds the key's row within the block and keeps it only if its column
                            // is below the page width. With offset 0 and width 4, indexes 0 to 3
                            // of row 0 and PLUHORIZONTAL to PLUHORIZONTAL+3 of row 1 pass, while
                            // PLUHORIZONTAL+5 lies in row 1 beyond the width and is skipped.
                            for (int i = 0; i < Stamm.PLUVERTICAL; i++)
                            {
                                if (std.Index < offset + i * Stamm.PLUHORIZONTAL)
                                    break;
                                if (std.Index < offset + (i * Stamm.PLUHORIZONTAL) + width)
                                {
                                    bFound = true;
                                    break;
                                }
                            }
                            if (!bFound)
                                continue;
                            strReturn = strReturn + TasteToJson(std, Bereiche, nPreisEbene, preisArt, nBed) + ",";
                        }
                    }
                    // When at least one key was added, this removes the comma after the last one
                    // before the array and object are closed.
                    if (strReturn.Length > 1)
                        strReturn = strReturn.Remove(strReturn.Length - 1);
                    strReturn += "]}";
                    return strReturn;
                }
                catch (Exception ex)
                {
                    // After logging, control leaves the if chain and the request is answered with
                    // DefaultJson.
                    Globals.KassaLog.FatalFormat("WEB-Server Tasten:" + ex.Message);
                }
            }
            else if (filename.StartsWith("Aktion", StringComparison.InvariantCultureIgnoreCase))
            {
                return "";
            }
            return DefaultJson(rawUrl, rawFile);
        }

        /// <summary>
        /// Serialises one key as a JSON object. Text, colours and enabled state depend on what the
        /// key does: article, side-dish and department keys follow their record's enable flags and
        /// price. Area keys take colours and a suffix from open-receipt data, and operator keys can
        /// take the operator's name and colours. A disabled result is sent with a transparent
        /// background and grey text and border, while "enable" still reports the key's own flag.
        /// </summary>
        private static string TasteToJson(StammTaste taste, List<BereichBed>[] Bereiche, int nPreisEbene, PreisArt preisArt, int nBediener)
        {
            StammPLU plu = null;
            StammBeilage beil = null;
            Font fon = Globals.StammDaten.getStammFont(taste.nFont, true, 900);
            string strKompl = "{";
            strKompl += helper.JSON_KeyValue("request", taste.IsZiff ? "ziffTaste" : "Taste", ',');
            strKompl += helper.JSON_KeyValue("index", taste.Index, ',');
            // Combines the key type name, mode and 1-based value into one token such as
            // "FIX_ARTIKEL_0_6" for a key whose Value is 5.
            strKompl += helper.JSON_KeyValue("KeyID_Mode_Value", string.Format("{0}_{1}_{2}", Enum.GetName(typeof(KEY.ID), taste.KeyID), taste.Mode, taste.Value + 1), ',');

            strKompl += helper.JSON_KeyValue("FontFam", fon.Name, ',');
            strKompl += helper.JSON_KeyValue("FontSize", FontSize(fon), ',');

            // Font 0 is sent as well, as FontFam0 and FontSize0, alongside the key's own font.
            fon = Globals.StammDaten.getStammFont(0, true, 900);
            strKompl += helper.JSON_KeyValue("FontFam0", fon.Name, ',');
            strKompl += helper.JSON_KeyValue("FontSize0", FontSize(fon), ',');


            bool bEnabled = taste.Enable;
            string strBackColor = toHtmlColor(taste.BackColor);
            string strTextColor = toHtmlColor(taste.ForeColor);

            string strPreis = "";
            if (bEnabled && taste.KeyID == KEY.ID.FIX_ARTIKEL)
            {
                int nMode = taste.Mode;
                // -9999999 is the value meaning no price, returned by getPreis when the article
                // has no price at the chosen level.
                int nPreis = -9999999;

                if (nMode == 0)  // Artikel
                {
                    plu = Globals.StammDaten.getIStammElement("PLU", taste.Value, false, false) as StammPLU;
                    if (plu != null)
                    {
                        if (plu.Enable && plu.Exist)
                        {
                            nPreis = plu.getPreis(nPreisEbene);
                            // Without exclusive pricing, an article lacking a price at the
                            // requested level falls back to its first defined price. With
                            // exclusive pricing it stays unpriced, which disables the key.
                            if (nPreis == -9999999 && preisArt != PreisArt.exclusiv && preisArt != PreisArt.fixexclusiv)
                            {
                                int nEbene;
                                nPreis = plu.getFirstPreis(out nEbene);
                            }
                            if (nPreis == -9999999)
                                bEnabled = false;
                        }
                        else
                            bEnabled = false;
                    }
                    else
                        bEnabled = false;
                    // The price is shown on the key only when the global key-price option is on;
                    // KEIN_PREIS on the key suppresses it in any case.
                    if (bEnabled && Globals.StammDaten.TastPreis && nPreis != -9999999)
                        strPreis = helper.Ziff2Komm(nPreis, ',');
                    if (taste.KEIN_PREIS)
                        strPreis = "";
                }

                if (nMode == 2)  // Beilage
                {
                    beil = (StammBeilage)Globals.StammDaten.getIStammElement("Beilage", taste.Value, false, false);
                    if (beil != null)
                    {
                        bEnabled = beil.Enable && beil.Exist;
                    }
                    else
                        bEnabled = false;
                }
                if (nMode == 1)  // Sparte
                {
                    StammSparte sp = (StammSparte)Globals.StammDaten.getIStammElement("Sparte", taste.Value, false, false);
                    if (sp != null)
                    {
                        bEnabled = sp.Enable && sp.Exist;
                    }
                    else
                        bEnabled = false;
                }
            }
            // Keys of type ITEM are always sent disabled.
            if (taste.KeyID == KEY.ID.ITEM)
                bEnabled = false;

            if (taste.KeyID == KEY.ID.FIX_BEREICH)
            {
                // For area keys, Taste_Text sets the enabled state through its out parameter,
                // replacing the result of the checks above. GetBereichColors then returns the
                // suffix appended after "^" and may change both colours.
                string str = Globals.StammDaten.Taste_Text(taste, true, out bEnabled, false);
                string strBereich = "";
                Color col = taste.BackColor;
                Color forecol = taste.ForeColor;
                int nBereich = -1;
                strPreis = StammTaste.GetBereichColors(taste, nBediener, Bereiche, ref nBereich, ref col, ref forecol, out strBereich);
                strBackColor = toHtmlColor(col);
                strTextColor = toHtmlColor(forecol);
                if (!string.IsNullOrEmpty(strPreis))
                    str += "^" + strPreis;
                strKompl += helper.JSON_KeyValue("Text", str, ',');
            }
            else
            if (taste.KeyID == KEY.ID.VAR_BEDIENER || taste.KeyID == KEY.ID.FIX_BEDIENER)
            {
                int index = taste.Value;
                string strText = taste.Text;
                // A fixed operator key stores a 0-based number, so 1 is added; a variable operator
                // key's value is used directly. A resulting 0 skips the lookup and keeps the key's
                // own text and colours.
                if (taste.KeyID == KEY.ID.FIX_BEDIENER) index = index + 1;
                if (index > 0)
                {
                    StammBediener kel = Globals.StammDaten.getStammKellner(index, false, true);
                    if (!StammBediener.IsNullOrEmpty(kel))
                    {
                        // TEXT_UEBERNAHME shows the operator's name instead of the key text, and
                        // KB_COLOR on the operator replaces the key colours with the operator's.
                        if (taste.TEXT_UEBERNAHME)
                            strText = kel.Display;
                        if (kel.KB_COLOR)
                        {
                            strBackColor = toHtmlColor(kel.KelColor);
                            strTextColor = toHtmlColor(kel.KelFontColor);
                        }
                    }
                }
                strKompl += helper.JSON_KeyValue("Text", strText, ',');
            }
            else
            {
                bool bHausBereich = true;
                // Other keys get their text from Taste_Text; a price computed above is appended
                // after "^", e.g. "Cola^2,50" if Ziff2Komm returns "2,50".
                string strText = Globals.StammDaten.Taste_Text(taste, true, out bHausBereich, true);
                if (!string.IsNullOrEmpty(strPreis))
                    strText += "^" + strPreis;
                strKompl += helper.JSON_KeyValue("Text", strText, ',');
            }
            strKompl += helper.JSON_KeyValue("BackColor", bEnabled ? strBackColor : "transparent", ',');
            strKompl += helper.JSON_KeyValue("Color", bEnabled ? strTextColor : toHtmlColor(SystemColors.GrayText), ',');
            strKompl += helper.JSON_KeyValue("BorderColor", bEnabled ? toHtmlColor(taste.BorderColor) : toHtmlColor(SystemColors.GrayText), ',');
            // Sizes of 10 or more pass through, 2 to 9 are multiplied by 100, and 1 or less
            // becomes 100. For example 25 stays 25, 2 becomes 200, and 0 becomes 100.
            strKompl += helper.JSON_KeyValue("Size_X", taste.SizeX >= 10 ? taste.SizeX : taste.SizeX < 10 && taste.SizeX > 1 ? taste.SizeX * 100 : 100, ',');


            // Height uses the same rule as the width above.
            strKompl += helper.JSON_KeyValue("Size_Y", taste.SizeY >= 10 ? taste.SizeY : taste.SizeY < 10 && taste.SizeY > 1 ? taste.SizeY * 100 : 100, ',');
            strKompl += helper.JSON_KeyValue("Pos_X", taste.PosX, ',');
            strKompl += helper.JSON_KeyValue("Pos_Y", taste.PosY, ',');
            strKompl += helper.JSON_KeyValue("enable", taste.Enable, ',');
            strKompl += helper.JSON_KeyValue("TRANSPARENT", taste.TRANSPARENT, ',');
            strKompl += helper.JSON_KeyValue("ABRUNDUNG", taste.ABRUNDUNG, ',');
            strKompl += helper.JSON_KeyValue("RUND", taste.RUND, ',');
            // The last pair closes the object with '}'; the Tasten endpoint adds the separating
            // commas between keys.
            strKompl += helper.JSON_KeyValue("KEIN_RAND", taste.KEIN_RAND, '}');
            return strKompl;
        }
    }
}
