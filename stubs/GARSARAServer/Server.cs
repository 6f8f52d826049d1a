// Stands in for the GARSARA web service, its relay service and its uploads folder, which cannot be
// had: a small HttpListener server on localhost that answers the client's SOAP calls (Handle lists
// the messages it answers) and serves the uploaded files.
// State lives in memory; uploads go to a folder beside the program.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.Serialization;
using System.Text;
using System.Threading;
using System.Xml;
using TellaRix.GARSARASvc;
using TellaRix.RelaySvc;

namespace GARSARAServer
{
    public class Server
    {
        private const string Tempuri = "http://tempuri.org/";
        private const string SoapNamespace = "http://schemas.xmlsoap.org/soap/envelope/";

        private readonly object _sync = new object();
        // Accounts, passwords, images and the queues of the online users, by trimmed, lower-cased name.
        private readonly Dictionary<string, GARSARAMember> _members = new Dictionary<string, GARSARAMember>();
        private readonly Dictionary<string, string> _passwords = new Dictionary<string, string>();
        private readonly Dictionary<string, byte[]> _images = new Dictionary<string, byte[]>();
        private readonly Dictionary<string, List<GARSARAMessage>> _queues = new Dictionary<string, List<GARSARAMessage>>();
        private readonly string _uploadsDir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "uploads");
        private readonly HttpListener _listener = new HttpListener();

        public static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 8731;
            new Server().Start(port);
            Console.WriteLine("GARSARA server stand-in listening on http://localhost:{0}/", port);
            Thread.Sleep(Timeout.Infinite);
        }

        /// <summary>
        /// Listens on localhost at the port, each request served on a pool thread.
        /// </summary>
        public void Start(int port)
        {
            Directory.CreateDirectory(_uploadsDir);
            _listener.Prefixes.Add("http://localhost:" + port + "/");
            _listener.Start();
            new Thread(delegate()
            {
                while (_listener.IsListening)
                {
                    HttpListenerContext context;
                    try
                    {
                        context = _listener.GetContext();
                    }
                    catch (HttpListenerException)
                    {
                        return;
                    }
                    ThreadPool.QueueUserWorkItem(delegate { Serve(context); });
                }
            }) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            _listener.Close();
        }

        private void Serve(HttpListenerContext context)
        {
            try
            {
                string path = context.Request.Url.AbsolutePath;
                if (context.Request.HttpMethod == "GET" && path.StartsWith("/uploads/"))
                {
                    string file = Path.Combine(_uploadsDir, Path.GetFileName(path));
                    if (File.Exists(file))
                        Send(context, "application/octet-stream", File.ReadAllBytes(file));
                    else
                        context.Response.StatusCode = 404;
                    return;
                }

                XmlReader reader = XmlReader.Create(context.Request.InputStream);
                reader.ReadToFollowing("Body", SoapNamespace);
                reader.Read();
                reader.MoveToContent();
                if (path == "/GARSARA/Service.asmx" && reader.LocalName == "HandleServerMessage")
                {
                    var request = (HandleServerMessageRequestBody)Serializer(typeof(HandleServerMessageRequestBody), "HandleServerMessage").ReadObject(reader);
                    Reply(context, "HandleServerMessageResponse", new HandleServerMessageResponseBody(Handle(request.message)));
                }
                else if (path == "/Relay/SocketImageService.asmx" && reader.LocalName == "GetWebsiteThumbnail")
                {
                    var request = (GetWebsiteThumbnailRequestBody)Serializer(typeof(GetWebsiteThumbnailRequestBody), "GetWebsiteThumbnail").ReadObject(reader);
                    Reply(context, "GetWebsiteThumbnailResponse", new TellaRix.RelaySvc.GetWebsiteThumbnailResponseBody(FetchThumbnail(request.url)));
                }
                else
                {
                    // Calls that no client makes get nothing.
                    context.Response.StatusCode = 404;
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                context.Response.StatusCode = 500;
            }
            finally
            {
                context.Response.Close();
            }
        }

        private static DataContractSerializer Serializer(Type type, string rootName)
        {
            return new DataContractSerializer(type, rootName, Tempuri);
        }

        private static void Reply(HttpListenerContext context, string rootName, object body)
        {
            var buffer = new MemoryStream();
            using (XmlWriter writer = XmlWriter.Create(buffer, new XmlWriterSettings { Encoding = new UTF8Encoding(false) }))
            {
                writer.WriteStartElement("s", "Envelope", SoapNamespace);
                writer.WriteStartElement("s", "Body", SoapNamespace);
                Serializer(body.GetType(), rootName).WriteObject(writer, body);
                writer.WriteEndElement();
                writer.WriteEndElement();
            }
            Send(context, "text/xml; charset=utf-8", buffer.ToArray());
        }

        private static void Send(HttpListenerContext context, string contentType, byte[] data)
        {
            context.Response.ContentType = contentType;
            context.Response.ContentLength64 = data.Length;
            context.Response.OutputStream.Write(data, 0, data.Length);
        }

        private static string Key(string username)
        {
            return (username ?? "").Trim().ToLower();
        }

        private GARSARAMessage Handle(GARSARAMessage message)
        {
            string sender = Key(message.SenderLogon);
            string receiver = Key(message.ReceiverLogon);
            lock (_sync)
            {
                GARSARAMember member;
                _members.TryGetValue(sender, out member);
                switch (message.MessageType)
                {
                    case MessageTypes.USER_REQUEST_CREATION:
                        var account = (GARSARAMember)message.Message;
                        string name = Key(account.Username);
                        if (_members.ContainsKey(name))
                            return new GARSARAMessage { MessageType = MessageTypes.USER_CREATION_DENIED, Message = "The username " + name + " is taken." };
                        _passwords[name] = account.Password;
                        account.Password = null;
                        _members[name] = account;
                        return new GARSARAMessage { MessageType = MessageTypes.USER_CREATION_SUCCESS };

                    case MessageTypes.USER_REQUEST_LOGON:
                        if (member == null || _passwords[sender] != message.Message as string)
                            return new GARSARAMessage { MessageType = MessageTypes.USER_LOGON_DENIED };
                        Relay(Others(sender), new GARSARAMessage { MessageType = MessageTypes.USER_LOGON, SenderLogon = member.Username });
                        _queues[sender] = new List<GARSARAMessage>();
                        return new GARSARAMessage { MessageType = MessageTypes.USER_LOGON_SUCCESS, Message = member };

                    case MessageTypes.USER_REQUEST_MESSAGES:
                        var queued = new List<GARSARAMessage>();
                        if (_queues.ContainsKey(sender))
                        {
                            queued = _queues[sender];
                            _queues[sender] = new List<GARSARAMessage>();
                        }
                        return new GARSARAMessage { MessageType = MessageTypes.SERVER_DBMESSAGES_REPONSE, Message = queued };

                    case MessageTypes.USER_REQUEST_USERLIST:
                        return new GARSARAMessage
                            {
                                MessageType = MessageTypes.SERVER_USERLIST_RESPONSE,
                                Message = _queues.Keys.Select(online => _members[online]).ToList()
                            };

                    case MessageTypes.GLOBAL_MESSAGE:
                    case MessageTypes.GLOBAL_FILE_XFER:
                        Relay(_queues.Keys, message);
                        return null;

                    case MessageTypes.PRIVATE_MESSAGE:
                    case MessageTypes.PRIVATE_FILE_XFER:
                        Relay(new[] { receiver, sender }, message);
                        return null;

                    case MessageTypes.USER_TYPING_GLOBAL:
                        Relay(Others(sender), message);
                        return null;

                    case MessageTypes.USER_TYPING_PRIVATE:
                        Relay(new[] { receiver }, message);
                        return null;

                    case MessageTypes.USER_CHANGED_PROFILE:
                        if (member == null)
                            return null;
                        var changed = (GARSARAMember)message.Message;
                        member.DisplayName = changed.DisplayName;
                        member.DisplayStatus = changed.DisplayStatus;
                        member.FontFace = changed.FontFace;
                        member.FontSize = changed.FontSize;
                        member.FontColourR = changed.FontColourR;
                        member.FontColourG = changed.FontColourG;
                        member.FontColourB = changed.FontColourB;
                        member.IsFontBold = changed.IsFontBold;
                        member.IsFontItalics = changed.IsFontItalics;
                        member.IsFontUnderlined = changed.IsFontUnderlined;
                        var profile = new GARSARAMessage { MessageType = MessageTypes.SERVER_PROFILE_RESPONSE, SenderLogon = member.Username, Message = member };
                        Relay(Others(sender), profile);
                        return profile;

                    case MessageTypes.USER_CHANGED_IMAGE:
                        if (member == null)
                            return null;
                        _images[sender] = message.Message as byte[];
                        Relay(Others(sender), new GARSARAMessage { MessageType = MessageTypes.USER_CHANGED_IMAGE, SenderLogon = member.Username });
                        return new GARSARAMessage { MessageType = MessageTypes.SERVER_PROFILE_IMAGE_RESPONSE, ReceiverLogon = member.Username, Message = _images[sender] };

                    case MessageTypes.USER_REQUEST_PROFILE:
                        GARSARAMember whose;
                        if (!_members.TryGetValue(receiver, out whose))
                            return null;
                        return new GARSARAMessage { MessageType = MessageTypes.SERVER_PROFILE_RESPONSE, SenderLogon = whose.Username, Message = whose };

                    case MessageTypes.USER_REQUEST_PROFILE_IMAGE:
                        GARSARAMember pictured;
                        if (!_members.TryGetValue(receiver, out pictured))
                            return null;
                        byte[] image;
                        _images.TryGetValue(receiver, out image);
                        return new GARSARAMessage { MessageType = MessageTypes.SERVER_PROFILE_IMAGE_RESPONSE, ReceiverLogon = pictured.Username, Message = image };

                    case MessageTypes.USER_LEAVING:
                        _queues.Remove(sender);
                        Relay(_queues.Keys, message);
                        return null;

                    case MessageTypes.FILE_XFER_PART_REQUEST:
                        return WritePart(message);
                }
                return null;
            }
        }

        private IEnumerable<string> Others(string username)
        {
            return _queues.Keys.Where(online => online != username);
        }

        /// <summary>
        /// Puts the message into the queues of those users that are online.
        /// </summary>
        private void Relay(IEnumerable<string> usernames, GARSARAMessage message)
        {
            message.ServerTimeStamp = DateTime.Now;
            foreach (string username in usernames)
            {
                List<GARSARAMessage> queue;
                if (_queues.TryGetValue(username, out queue))
                    queue.Add(message);
            }
        }

        /// <summary>
        /// Writes the first ExtraInfo3 bytes of the part at offset ExtraInfo2 into uploads/MD5.zip,
        /// made anew on the first part; a part of 0 bytes ends the file.
        /// </summary>
        private GARSARAMessage WritePart(GARSARAMessage part)
        {
            int count = (int)part.ExtraInfo3;
            string file = Path.Combine(_uploadsDir, Path.GetFileName(part.ExtraInfo1 + ".zip"));
            using (var stream = new FileStream(file, (bool)part.ExtraInfo4 ? FileMode.Create : FileMode.OpenOrCreate, FileAccess.Write))
            {
                stream.Position = (long)part.ExtraInfo2;
                stream.Write((byte[])part.Message, 0, count);
            }
            return new GARSARAMessage { MessageType = MessageTypes.FILE_XFER_PART_REQUEST, ExtraInfo1 = count == 0 };
        }

        /// <summary>
        /// Fetches the linked file into uploads/ under a new name that keeps the url's extension.
        /// </summary>
        private string FetchThumbnail(string url)
        {
            // The client's link pattern takes in the character before the link, and "www." links
            // have no scheme.
            url = url.Trim();
            if (!url.Contains("://"))
                url = "http://" + url;
            string name = Guid.NewGuid().ToString("N") + Path.GetExtension(new Uri(url).AbsolutePath);
            using (var client = new WebClient())
                client.DownloadFile(url, Path.Combine(_uploadsDir, name));
            return name;
        }
    }
}
