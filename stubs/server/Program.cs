// Stand-in for the MinoLix backend server (a game's server, not rebuilt): HTTP for this machine
// only (loopback clients) at a port from the command line, answering the endpoints the client
// calls in the envelope it parses ({errorcode, msg, data}). It answers from the data folder (accounts, version, goods, categories,
// house models, blueprints, addresses, tile styles, files) and from what the client uploaded
// (kept in the state folder, with the sign-ins, so both outlive a restart). Sign-in accepts only
// the accounts listed in data/accounts.json; blueprints, render tasks and groups belong to the
// account that uploaded them.
//
// Usage: MinoLixServer [port] [dataFolder] [stateFolder]   (defaults 18480, ./data, ./state)
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Web;
using System.Xml;
using Newtonsoft.Json.Linq;

namespace MinoLixServer
{
    public class Server : IDisposable
    {
        private readonly HttpListener m_Listener = new HttpListener();
        private readonly string m_strData;
        private readonly string m_strState;
        private readonly object m_objSync = new object();
        private readonly Dictionary<string, JObject> m_dicSessions = new Dictionary<string, JObject>();
        private readonly RSACryptoServiceProvider m_Rsa = new RSACryptoServiceProvider();
        private Thread m_Thread;

        public int Port { get; private set; }

        public Server(int nPort, string strData, string strState)
        {
            Port = nPort;
            m_strData = Path.GetFullPath(strData);
            m_strState = Path.GetFullPath(strState);
            Directory.CreateDirectory(Path.Combine(m_strState, "files"));
            m_Rsa.FromXmlString(File.ReadAllText(Path.Combine(m_strData, "rsa_private.xml")));
            if (File.Exists(Path.Combine(m_strState, "sessions.json")))
            {
                foreach (JProperty session in JObject.Parse(File.ReadAllText(Path.Combine(m_strState, "sessions.json"))).Properties())
                {
                    m_dicSessions[session.Name] = (JObject)session.Value;
                }
            }
            // Any host name: the client's fixed hosts are pointed here with their names kept.
            // Only requests from this machine are answered (see Handle).
            m_Listener.Prefixes.Add("http://*:" + nPort + "/");
        }

        public void Start()
        {
            m_Listener.Start();
            m_Thread = new Thread(Loop) { IsBackground = true };
            m_Thread.Start();
        }

        public void Dispose()
        {
            m_Listener.Close();
        }

        private void Loop()
        {
            while (m_Listener.IsListening)
            {
                HttpListenerContext ctx;
                try
                {
                    ctx = m_Listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                ThreadPool.QueueUserWorkItem(_ => Handle(ctx));
            }
        }

        private void Handle(HttpListenerContext ctx)
        {
            try
            {
                if (!IPAddress.IsLoopback(ctx.Request.RemoteEndPoint.Address))
                {
                    Write(ctx, 403, "text/plain", Encoding.UTF8.GetBytes("loopback only"));
                    return;
                }
                string strPath = ctx.Request.Url.AbsolutePath.TrimEnd('/');
                Console.WriteLine(ctx.Request.HttpMethod + " " + ctx.Request.Url.PathAndQuery);
                if (strPath.StartsWith("/files/"))
                {
                    ServeFile(ctx, strPath.Substring("/files/".Length));
                    return;
                }
                Request req = new Request(ctx.Request);
                JToken reply = Answer(strPath, req);
                Write(ctx, 200, "application/json", Encoding.UTF8.GetBytes(reply.ToString(Newtonsoft.Json.Formatting.None)));
            }
            catch (Exception e)
            {
                Console.WriteLine("error: " + e.Message);
                try
                {
                    Write(ctx, 500, "text/plain", Encoding.UTF8.GetBytes(e.Message));
                }
                catch (Exception)
                {
                    // The client is gone; nothing to answer.
                }
            }
        }

        private static void Write(HttpListenerContext ctx, int nStatus, string strType, byte[] arrBody)
        {
            ctx.Response.StatusCode = nStatus;
            ctx.Response.ContentType = strType;
            ctx.Response.ContentLength64 = arrBody.Length;
            if (ctx.Request.HttpMethod != "HEAD")
            {
                ctx.Response.OutputStream.Write(arrBody, 0, arrBody.Length);
            }
            ctx.Response.Close();
        }

        /// <summary>Files uploaded by the client first, then the shipped ones.</summary>
        private void ServeFile(HttpListenerContext ctx, string strRel)
        {
            strRel = Uri.UnescapeDataString(strRel);
            foreach (string strRoot in new[] { Path.Combine(m_strState, "files"), Path.Combine(m_strData, "files") })
            {
                string strFile = Path.GetFullPath(Path.Combine(strRoot, strRel));
                if (strFile.StartsWith(strRoot) && File.Exists(strFile))
                {
                    Write(ctx, 200, "application/octet-stream", File.ReadAllBytes(strFile));
                    return;
                }
            }
            Write(ctx, 404, "text/plain", Encoding.UTF8.GetBytes("not found"));
        }

        private static JObject Ok(JToken data)
        {
            return new JObject { ["errorcode"] = "0", ["msg"] = "ok", ["data"] = data ?? "" };
        }

        private static JObject Fail(string strCode, string strMsg, JToken data = null)
        {
            return new JObject { ["errorcode"] = strCode, ["msg"] = strMsg, ["data"] = data ?? "" };
        }

        /// <summary>A JSON file of the state folder, else of the data folder, else an empty list.</summary>
        private JToken Load(string strName)
        {
            string strState = Path.Combine(m_strState, strName);
            string strFile = File.Exists(strState) ? strState : Path.Combine(m_strData, strName);
            return File.Exists(strFile) ? JToken.Parse(File.ReadAllText(strFile)) : new JArray();
        }

        private void Save(string strName, JToken data)
        {
            File.WriteAllText(Path.Combine(m_strState, strName), data.ToString());
        }

        /// <summary>Turns a data-relative file name into a URL on this server.</summary>
        private static string FileUrl(Request req, string strFile)
        {
            return "http://" + req.Host + "/files/" + strFile;
        }

        private JToken Answer(string strPath, Request req)
        {
            switch (strPath)
            {
                case "":
                    return Ok("MinoLix server stand-in");
                case "/time":
                    return Ok(new JObject { ["time"] = Now() });
                case "/version/check":
                    {
                        JToken versions = Load("version.json");
                        JToken version = versions[req["version_type"] ?? ""] ?? versions["default"];
                        version["download_url"] = FileUrl(req, (string)version["download_url"]);
                        return Ok(version);
                    }
                case "/login":
                    return Login(req);
                case "/login/token":
                    {
                        JObject session = Session(req);
                        return session == null ? Fail("30004", "login expired, sign in again") : Ok(session);
                    }
                case "/logout":
                    lock (m_objSync)
                    {
                        m_dicSessions.Remove(req.Token ?? "");
                        SaveSessions();
                    }
                    return Ok("");
                case "/goods/categories":
                    return Ok(Load("categories.json"));
                case "/goods/categories/flat":
                    {
                        // Leaf categories as {id: title}, at any depth (kind, room, type).
                        JObject flat = new JObject();
                        foreach (JObject leaf in ((JObject)Load("categories.json")).Descendants().OfType<JObject>().Where(c => c["id"] != null && c["child"] == null))
                        {
                            flat[(string)leaf["id"]] = leaf["title"];
                        }
                        return Ok(flat);
                    }
                case "/goods/brands":
                    return Ok(new JObject(((JArray)Load("goods.json")).Select(g => (string)g["brand"]).Distinct()
                        .Select((b, i) => new JProperty((i + 1).ToString(), b))));
                case "/user/info":
                    {
                        JObject session = Session(req);
                        if (session == null)
                        {
                            return Fail("30004", "login expired, sign in again");
                        }
                        return Ok(new JObject
                        {
                            ["uid"] = session["uid"], ["nickname"] = session["nickname"],
                            ["avatar"] = FileUrl(req, "img/avatar.png"), ["logo"] = FileUrl(req, "img/logo.png"),
                        });
                    }
                case "/goods/list":
                    return GoodsList(req);
                case "/goods/info":
                    {
                        JObject goods = FindGoods("guid", req["guid"]) ?? FindGoods("goods_id", req["guid"]);
                        if (goods == null)
                        {
                            return Fail("40004", "no such goods");
                        }
                        return Ok(new JObject
                        {
                            ["id"] = goods["goods_id"], ["name"] = goods["title"], ["price"] = goods["price"],
                            ["linkurl"] = FileUrl(req, (string)goods["linkurl"]), ["imgurl"] = FileUrl(req, (string)goods["img"]), ["brand"] = goods["brand"],
                        });
                    }
                case "/resource/details":
                case "/resource/bygoods":
                    {
                        JObject goods = strPath == "/resource/details" ? FindGoods("guid", req["guid"]) : FindGoods("goods_id", req["goods_id"]);
                        return goods == null ? Fail("40004", "no such resource") : Ok(Resource(req, goods));
                    }
                case "/housemodel/details":
                    {
                        JObject model = ((JArray)Load("housemodels.json")).OfType<JObject>().FirstOrDefault(m => (string)m["guid"] == req["guid"]);
                        if (model == null)
                        {
                            return OwnHouseDetails(req);
                        }
                        model["imgs"] = new JArray(((JArray)model["imgs"]).Select(i => FileUrl(req, (string)i)));
                        model["file"] = FileUrl(req, (string)model["file"]);
                        return Ok(model);
                    }
                case "/blueprint/details":
                    {
                        JObject print = Blueprints(Load("blueprints.json"), Uid(req)).FirstOrDefault(m => (string)m["guid"] == req["guid"]);
                        if (print == null)
                        {
                            return Fail("40004", "no such blueprint");
                        }
                        print["file"] = FileUrl(req, (string)print["file"]);
                        return Ok(print);
                    }
                case "/blueprint/remove":
                    lock (m_objSync)
                    {
                        JArray prints = (JArray)Load("blueprints.json");
                        string[] arrGuids = (req["guids"] ?? "").Split(',');
                        foreach (JToken print in Blueprints(prints, Uid(req)).Where(p => arrGuids.Contains((string)p["guid"])).ToList())
                        {
                            print.Remove();
                        }
                        Save("blueprints.json", prints);
                        return Ok("");
                    }
                case "/blueprint/upload":
                    return Upload(req);
                case "/image/upload":
                    {
                        // A save's screenshot and floor background: kept as files, each named
                        // after its upload too (the client keeps a house's picture under the
                        // URL's file name), their URLs answered in the order sent.
                        string strId = Guid.NewGuid().ToString("N");
                        string strDir = "uploads/img/" + strId + "/";
                        Directory.CreateDirectory(Path.Combine(m_strState, "files", strDir));
                        JArray urls = new JArray();
                        foreach (KeyValuePair<string, byte[]> file in req.Files)
                        {
                            string strFile = strDir + strId + "-" + Path.GetFileName(file.Key);
                            File.WriteAllBytes(Path.Combine(m_strState, "files", strFile), file.Value);
                            urls.Add(FileUrl(req, strFile));
                        }
                        return urls.Count == 0 ? Fail("40001", "no image") : Ok(urls);
                    }
                case "/housemodel/guid2d":
                case "/blueprint/guid3d":
                    return Ok(Guid.NewGuid().ToString("N"));
                case "/housemodel/roomtype":
                    return Ok(Load("roomtypes.json"));
                case "/mapid":
                    {
                        JObject goods = FindGoods("index", req["index"]);
                        return goods == null ? Fail("40004", "no goods for this map id") : Ok(FileUrl(req, (string)goods["linkurl"]));
                    }
                case "/address":
                    {
                        JToken list = Load("address.json")[req["pid"] ?? "0"];
                        return Ok(list ?? new JArray());
                    }
                case "/webpage/config":
                    {
                        // The backend's pages by the names the web views ask for; one blank page
                        // stands for each.
                        JObject pages = new JObject();
                        foreach (JToken name in Load("webpages.json"))
                        {
                            pages[(string)name] = new JObject { ["url"] = FileUrl(req, "webpage.html") + "?page=" + (string)name };
                        }
                        return Ok(pages);
                    }
                case "/render/post":
                case "/render/post360":
                case "/render/maxpost":
                    {
                        // A render task (normal or 360) or a 3ds Max export, kept with its scene
                        // file for the account; the export answers its task guid.
                        JObject task = Keep(req, "renders.json", "render", new JObject { ["kind"] = strPath.Substring("/render/".Length), ["state"] = "waiting" });
                        return task == null ? Fail("30004", "login expired, sign in again") : Ok(new JObject { ["guid"] = task["guid"] });
                    }
                case "/render/tasks":
                case "/render/list":
                case "/render/panolist":
                case "/render/maxinfo":
                    {
                        // The account's tasks, newest first: all of them, or those of one kind.
                        string strUid = Uid(req);
                        string strKind = strPath == "/render/list" ? "post" : strPath == "/render/panolist" ? "post360" : strPath == "/render/maxinfo" ? "maxpost" : null;
                        return strUid == null ? Fail("30004", "login expired, sign in again") : Ok(new JArray(((JArray)Load("renders.json")).OfType<JObject>()
                            .Where(t => (string)t["uid"] == strUid && (strKind == null || (string)t["kind"] == strKind) && (req["guid"] == null || (string)t["guid"] == req["guid"]))
                            .Reverse()));
                    }
                case "/tile/styles":
                case "/tile/brands":
                    // Colour styles or brands as {id: name}.
                    return Ok(Load("tiles.json")[strPath.Substring("/tile/".Length)]);
                case "/tile/list":
                    return Ok(new JArray(((JArray)Load("tiles.json")["list"]).OfType<JObject>()
                        .Where(t => (req["brand"] == null || (string)t["brand"] == req["brand"]) && (req["style"] == null || (string)t["style"] == req["style"]))
                        .Select(t => new JObject(t.Properties().Where(p => p.Name != "ext"))
                        {
                            // Shipped styles name a data file; uploaded ones already hold a URL.
                            ["img"] = ((string)t["img"] ?? "").StartsWith("http") ? (string)t["img"] : FileUrl(req, (string)t["img"]),
                        })));
                case "/tile/details":
                    {
                        JObject tile = ((JArray)Load("tiles.json")["list"]).OfType<JObject>().FirstOrDefault(t => (string)t["guid"] == req["guid"]);
                        return tile == null ? Fail("40004", "no such tile style") : Ok(tile);
                    }
                case "/tile/upload":
                    {
                        JObject tile = Keep(req, null, "tiles");
                        if (tile == null)
                        {
                            return Fail("30004", "login expired, sign in again");
                        }
                        lock (m_objSync)
                        {
                            JObject tiles = (JObject)Load("tiles.json");
                            ((JArray)tiles["list"]).Add(tile);
                            Save("tiles.json", tiles);
                        }
                        return Ok(new JObject { ["guid"] = tile["guid"] });
                    }
                case "/lightgroup/add":
                    {
                        JObject group = Keep(req, "lightgroups.json", "lightgroups");
                        return group == null ? Fail("30004", "login expired, sign in again") : Ok(group["guid"]);
                    }
                case "/group/upload":
                    {
                        // A cabinet group: title, type, brand, ext and its image.
                        JObject group = Keep(req, "groups.json", "groups", new JObject { ["brand"] = req["brand"] ?? "" });
                        return group == null ? Fail("30004", "login expired, sign in again") : Ok(new JObject { ["guid"] = group["guid"] });
                    }
                case "/group/download":
                    {
                        JObject group = ((JArray)Load("groups.json")).OfType<JObject>().FirstOrDefault(g => (string)g["guid"] == req["guid"]);
                        return group == null ? Fail("40004", "no such group") : Ok(group);
                    }
                case "/user/sso":
                    return Ok(FileUrl(req, "backstage.html") + "?backurl=" + Uri.EscapeDataString(req["backurl"] ?? ""));
                default:
                    return Fail("404", "unknown endpoint " + strPath);
            }
        }

        /// <summary>
        /// Checks user and the RSA-encrypted password against data/accounts.json. A refused
        /// sign-in answers the captcha image address as data.
        /// </summary>
        private JToken Login(Request req)
        {
            string strPwd;
            try
            {
                strPwd = Encoding.UTF8.GetString(m_Rsa.Decrypt(Convert.FromBase64String(req["pwd"] ?? ""), false));
            }
            catch (Exception)
            {
                strPwd = null;
            }
            JObject account = ((JArray)Load("accounts.json")).OfType<JObject>()
                .FirstOrDefault(a => (string)a["user"] == req["user"] && (string)a["pwd"] == strPwd);
            if (account == null)
            {
                return Fail("30001", "wrong user name or password", FileUrl(req, "captcha.png"));
            }
            byte[] arrRandom = new byte[24];
            using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
            {
                rng.GetBytes(arrRandom);
            }
            string strHex = BitConverter.ToString(arrRandom).Replace("-", "").ToLowerInvariant();
            JObject session = new JObject
            {
                ["uid"] = account["uid"], ["token"] = strHex.Substring(0, 32), ["token_key"] = strHex.Substring(32, 16),
                ["nickname"] = account["nickname"],
            };
            lock (m_objSync)
            {
                m_dicSessions[(string)session["token"]] = session;
                SaveSessions();
            }
            return Ok(session);
        }

        /// <summary>Writes the sign-ins to the state folder (call under m_objSync).</summary>
        private void SaveSessions()
        {
            Save("sessions.json", new JObject(m_dicSessions.Select(s => new JProperty(s.Key, s.Value))));
        }

        /// <summary>The signed-in account's uid of the request, null when its token is unknown.</summary>
        private string Uid(Request req)
        {
            JObject session = Session(req);
            return session == null ? null : (string)session["uid"];
        }

        /// <summary>The sign-in of the request's token (Authorization header, else a "token" field).</summary>
        private JObject Session(Request req)
        {
            lock (m_objSync)
            {
                JObject session;
                return m_dicSessions.TryGetValue(req.Token ?? req["token"] ?? "", out session) ? session : null;
            }
        }

        /// <summary>A good of goods.json, else a material of materials.json, whose strKey is strValue.</summary>
        private JObject FindGoods(string strKey, string strValue)
        {
            return Load("goods.json").Concat(Load("materials.json")).OfType<JObject>().FirstOrDefault(g => (string)g[strKey] == strValue);
        }

        private JObject Resource(Request req, JObject goods)
        {
            JObject res = (JObject)goods.DeepClone();
            res["img"] = FileUrl(req, (string)goods["img"]);
            res["asset_file"] = FileUrl(req, (string)goods["asset_file"]);
            res["low_asset_file"] = FileUrl(req, (string)goods["low_asset_file"]);
            return res;
        }

        /// <summary>Goods of a category (cid1 or cid2; an empty one, as a search sends, filters nothing), matching the keyword, one page of them.</summary>
        private JToken GoodsList(Request req)
        {
            IEnumerable<JObject> goods = ((JArray)Load("goods.json")).OfType<JObject>();
            if (!string.IsNullOrEmpty(req["cid1"]))
            {
                goods = goods.Where(g => (string)g["cid1"] == req["cid1"]);
            }
            if (!string.IsNullOrEmpty(req["cid2"]))
            {
                goods = goods.Where(g => (string)g["cid2"] == req["cid2"]);
            }
            if (!string.IsNullOrEmpty(req["keyword"]))
            {
                goods = goods.Where(g => ((string)g["title"]).IndexOf(req["keyword"], StringComparison.OrdinalIgnoreCase) >= 0);
            }
            List<JObject> lstAll = goods.ToList();
            int nPage = Math.Max(1, int.Parse(req["p"] ?? "1"));
            int nSize = Math.Max(1, int.Parse(req["size"] ?? "10"));
            JArray list = new JArray(lstAll.Skip((nPage - 1) * nSize).Take(nSize).Select(g =>
            {
                JObject item = (JObject)g.DeepClone();
                item["img"] = FileUrl(req, (string)g["img"]);
                return item;
            }));
            return Ok(new JObject { ["count"] = lstAll.Count.ToString(), ["list"] = list });
        }

        /// <summary>
        /// The blueprints of one account (uid) among all of them (shipped ones plus those uploaded
        /// since, minus deleted ones); none for a null uid.
        /// </summary>
        private static List<JObject> Blueprints(JToken all, string strUid)
        {
            return all.OfType<JObject>().Where(p => strUid != null && (string)p["uid"] == strUid).ToList();
        }

        /// <summary>
        /// The details of a house the signed-in account uploaded (/blueprint/upload), in the
        /// library's shape: its title, picture and times as uploaded, its city, community, area
        /// and room count from the house pack's DocInfo (empty or 0 when the pack has none).
        /// </summary>
        private JToken OwnHouseDetails(Request req)
        {
            JObject print = Blueprints(Load("blueprints.json"), Uid(req)).FirstOrDefault(m => (string)m["guid"] == req["guid"]);
            if (print == null)
            {
                return Fail("40004", "no such house model");
            }
            XmlDocument house = new XmlDocument();
            string strPack = Path.Combine(m_strState, "files", (string)print["file"]);
            if (!File.Exists(strPack))
            {
                strPack = Path.Combine(m_strData, "files", (string)print["file"]);
            }
            using (BinaryReader reader = new BinaryReader(new GZipStream(File.OpenRead(strPack), CompressionMode.Decompress), Encoding.UTF8))
            {
                // The pack as HPackCompress writes it: tag, version, links (type, URL), files (name, bytes).
                reader.ReadString();
                reader.ReadInt32();
                for (int n = reader.ReadInt32(); n > 0; --n)
                {
                    reader.ReadInt32();
                    reader.ReadString();
                }
                for (int n = reader.ReadInt32(); n > 0; --n)
                {
                    string strName = reader.ReadString();
                    byte[] arrFile = reader.ReadBytes(reader.ReadInt32());
                    if (strName == "House.xml")
                    {
                        house.LoadXml(Encoding.UTF8.GetString(arrFile).TrimStart('\uFEFF'));
                    }
                }
            }
            Func<string, string, string> info = (strKey, strNone) =>
            {
                string strValue = (house.SelectSingleNode("/Root/DocInfo/" + strKey)?.InnerText ?? "").Trim();
                return strValue.Length == 0 ? strNone : strValue;
            };
            return Ok(new JObject
            {
                ["guid"] = print["guid"], ["title"] = print["title"], ["city"] = info("City", ""), ["area"] = info("Area", "0"),
                ["room"] = info("RoomCount", "0"), ["loupan_title"] = info("Community", ""), ["add_time"] = print["add_time"],
                ["mdy_time"] = print["mdy_time"], ["imgs"] = new JArray(print["img"]), ["file"] = FileUrl(req, (string)print["file"]),
            });
        }

        /// <summary>
        /// Keeps an uploaded design (fields guid, title, desc and its file parts) for the signed-in
        /// account; a re-upload of the same guid replaces it and keeps its add_time.
        /// </summary>
        private JToken Upload(Request req)
        {
            string strUid = Uid(req);
            if (strUid == null)
            {
                return Fail("30004", "login expired, sign in again");
            }
            string strGuid = req["guid"] ?? Guid.NewGuid().ToString("N");
            string strFile = null;
            foreach (KeyValuePair<string, byte[]> file in req.Files)
            {
                strFile = "uploads/" + strGuid + "/" + Path.GetFileName(file.Key);
                Directory.CreateDirectory(Path.Combine(m_strState, "files", "uploads", strGuid));
                File.WriteAllBytes(Path.Combine(m_strState, "files", strFile), file.Value);
            }
            lock (m_objSync)
            {
                JArray prints = (JArray)Load("blueprints.json");
                string strNow = Now();
                string strAdded = strNow;
                foreach (JObject old in Blueprints(prints, strUid).Where(p => (string)p["guid"] == strGuid))
                {
                    strAdded = (string)old["add_time"];
                    old.Remove();
                }
                prints.Add(new JObject
                {
                    ["guid"] = strGuid, ["uid"] = strUid, ["title"] = req["title"] ?? "", ["desc"] = req["desc"] ?? "", ["img"] = req["img"] ?? "",
                    ["add_time"] = strAdded, ["mdy_time"] = strNow, ["file"] = strFile ?? "",
                });
                Save("blueprints.json", prints);
            }
            return Ok(strGuid);
        }

        /// <summary>
        /// Keeps an upload of the signed-in account: its form fields, its files under
        /// files/strDir/guid/ (each field then holds the file's URL), a new guid and the times.
        /// Added to the list file strList when given, with the extra fields; null (nothing kept)
        /// without a sign-in.
        /// </summary>
        private JObject Keep(Request req, string strList, string strDir, JObject extra = null)
        {
            string strUid = Uid(req);
            if (strUid == null)
            {
                return null;
            }
            string strGuid = Guid.NewGuid().ToString("N");
            JObject item = new JObject(req.Fields.Where(f => f.Key != "post_time").Select(f => new JProperty(f.Key, f.Value)));
            item["guid"] = strGuid;
            item["uid"] = strUid;
            item["add_time"] = item["mdy_time"] = Now();
            if (extra != null)
            {
                item.Merge(extra);
            }
            Directory.CreateDirectory(Path.Combine(m_strState, "files", strDir, strGuid));
            foreach (KeyValuePair<string, string> file in req.FileFields)
            {
                string strFile = strDir + "/" + strGuid + "/" + Path.GetFileName(file.Value);
                File.WriteAllBytes(Path.Combine(m_strState, "files", strFile), req.Files[file.Value]);
                item[file.Key] = FileUrl(req, strFile);
            }
            if (strList != null)
            {
                lock (m_objSync)
                {
                    JArray list = (JArray)Load(strList);
                    list.Add(item);
                    Save(strList, list);
                }
            }
            return item;
        }

        /// <summary>Seconds since 1970 (UTC), as text.</summary>
        private static string Now()
        {
            return ((long)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds).ToString();
        }

        public static void Main(string[] args)
        {
            int nPort = args.Length > 0 ? int.Parse(args[0]) : 18480;
            string strBase = AppDomain.CurrentDomain.BaseDirectory;
            string strData = args.Length > 1 ? args[1] : Path.Combine(strBase, "data");
            string strState = args.Length > 2 ? args[2] : Path.Combine(strBase, "state");
            using (Server server = new Server(nPort, strData, strState))
            {
                server.Start();
                Console.WriteLine("MinoLix server stand-in on http://127.0.0.1:" + nPort + "/ (data " + strData + ")");
                Thread.Sleep(Timeout.Infinite);
            }
        }
    }

    /// <summary>The form fields (url-encoded or multipart), files and token of one request.</summary>
    internal class Request
    {
        private readonly Dictionary<string, string> m_dicFields = new Dictionary<string, string>();

        /// <summary>The form fields (not the files).</summary>
        public IEnumerable<KeyValuePair<string, string>> Fields { get { return m_dicFields; } }

        public Dictionary<string, byte[]> Files { get; } = new Dictionary<string, byte[]>();

        /// <summary>The file name sent in each file field, by field name.</summary>
        public Dictionary<string, string> FileFields { get; } = new Dictionary<string, string>();

        public string Host { get; private set; }

        /// <summary>The token from the Authorization header the client signs each request with.</summary>
        public string Token { get; private set; }

        public string this[string strKey]
        {
            get
            {
                string strValue;
                return m_dicFields.TryGetValue(strKey, out strValue) ? strValue : null;
            }
        }

        public Request(HttpListenerRequest req)
        {
            Host = req.Headers["Host"] ?? req.Url.Authority;
            foreach (string strKey in req.QueryString.AllKeys.Where(k => k != null))
            {
                m_dicFields[strKey] = req.QueryString[strKey];
            }
            string strAuth = req.Headers["Authorization"];
            if (strAuth != null)
            {
                Token = HttpUtility.ParseQueryString(strAuth)["token"];
            }
            byte[] arrBody;
            using (MemoryStream ms = new MemoryStream())
            {
                req.InputStream.CopyTo(ms);
                arrBody = ms.ToArray();
            }
            string strType = req.ContentType ?? "";
            if (strType.StartsWith("multipart/form-data"))
            {
                ParseMultipart(arrBody, "--" + strType.Substring(strType.IndexOf("boundary=") + 9));
            }
            else if (arrBody.Length > 0)
            {
                var form = HttpUtility.ParseQueryString(Encoding.UTF8.GetString(arrBody));
                foreach (string strKey in form.AllKeys.Where(k => k != null))
                {
                    m_dicFields[strKey] = form[strKey];
                }
            }
        }

        private void ParseMultipart(byte[] arrBody, string strBoundary)
        {
            // Latin-1 keeps one char per byte, so offsets in the text are offsets in the body.
            Encoding latin = Encoding.GetEncoding(28591);
            string strBody = latin.GetString(arrBody);
            foreach (string strPart in strBody.Split(new[] { strBoundary }, StringSplitOptions.None))
            {
                int nHead = strPart.IndexOf("\r\n\r\n");
                if (nHead < 0)
                {
                    continue;
                }
                string strHead = strPart.Substring(0, nHead);
                string strValue = strPart.Substring(nHead + 4);
                if (strValue.EndsWith("\r\n"))
                {
                    strValue = strValue.Substring(0, strValue.Length - 2);
                }
                string strName = Between(strHead, "name=\"", "\"");
                string strFile = Between(strHead, "filename=\"", "\"");
                if (strFile != null)
                {
                    Files[strFile] = latin.GetBytes(strValue);
                    FileFields[strName ?? strFile] = strFile;
                }
                else if (strName != null)
                {
                    m_dicFields[strName] = Encoding.UTF8.GetString(latin.GetBytes(strValue));
                }
            }
        }

        private static string Between(string strText, string strStart, string strEnd)
        {
            int nStart = strText.IndexOf(strStart);
            if (nStart < 0)
            {
                return null;
            }
            nStart += strStart.Length;
            return strText.Substring(nStart, strText.IndexOf(strEnd, nStart) - nStart);
        }
    }
}
