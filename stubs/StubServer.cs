// Stand-in for the agent's remote SOAP web service (VelmeLorWs), so that the agent can run and be
// tested on this machine. It is not the real service: it answers the SOAP 1.1 calls the agent's
// client proxy makes, on 127.0.0.1 only, from the files of one data folder:
//   partners.txt                          one partner a line: user;password;partnerId;token
//   outbox/<partnerId>/*.csv              files waiting for that partner
//   downloaded/<partnerId>/               files the partner marked Downloaded
//   uploads/<partnerId>/<fileType>/       files the partner uploaded
//   applog.txt                            the app log entries
// Usage: mono VelmeLorWsStub.exe <port> <data folder>
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Xml.Linq;

namespace VelmeLorWsStub
{
    public class StubServer
    {
        private static readonly XNamespace Soap = "http://schemas.xmlsoap.org/soap/envelope/";
        private static readonly XNamespace Ns = "http://tempuri.org/";
        private readonly string _dataDir;
        private readonly HttpListener _listener = new HttpListener();
        /// <summary>Outbox files handed out so far; a file's Id is its place in this list plus one.</summary>
        private readonly List<string> _handedOut = new List<string>();

        public StubServer(int port, string dataDir)
        {
            _dataDir = dataDir;
            _listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        }

        public static void Main(string[] args)
        {
            new StubServer(int.Parse(args[0]), args[1]).Start();
            Console.WriteLine("VelmeLorWs stand-in listening on http://127.0.0.1:" + args[0] + "/, data in " + Path.GetFullPath(args[1]));
            Thread.Sleep(Timeout.Infinite);
        }

        public void Start()
        {
            _listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            _listener.Close();
        }

        private void Serve()
        {
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = _listener.GetContext();
                }
                catch (Exception)
                {
                    return; // stopped
                }
                Answer(context);
            }
        }

        private void Answer(HttpListenerContext context)
        {
            XElement answer;
            try
            {
                var call = XDocument.Load(context.Request.InputStream).Root.Element(Soap + "Body").Elements().First();
                lock (_handedOut)
                    answer = new XElement(Ns + (call.Name.LocalName + "Response"), Call(call));
            }
            catch (Exception e)
            {
                context.Response.StatusCode = 500;
                answer = new XElement(Soap + "Fault", new XElement("faultcode", "soap:Client"), new XElement("faultstring", e.Message));
            }
            var envelope = new XElement(Soap + "Envelope", new XAttribute(XNamespace.Xmlns + "soap", Soap), new XElement(Soap + "Body", answer));
            var bytes = Encoding.UTF8.GetBytes(envelope.ToString());
            context.Response.ContentType = "text/xml; charset=utf-8";
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        private object Call(XElement call)
        {
            string Arg(string name) => (string)call.Element(Ns + name);
            var result = Ns + (call.Name.LocalName + "Result");
            switch (call.Name.LocalName)
            {
                case "GetLoggedUser":
                    var partner = FindPartner(p => p[0] == Arg("userName") && p[1] == Arg("password") && p[2] == Arg("partnerId"));
                    // No result element is a null user.
                    return partner == null ? null : new XElement(result, new XElement(Ns + "UserName", partner[0]), new XElement(Ns + "PartnerId", partner[2]));
                case "IsPartnerAllowedToUseWebService":
                    return new XElement(result, Caller(call)[3] == Arg("token"));
                case "WriteAppLog":
                    File.AppendAllText(Path.Combine(_dataDir, "applog.txt"), Arg("date") + "\t" + Caller(call)[0] + "\t" + Arg("message") + "\t" + Arg("stackTrace") + Environment.NewLine);
                    return null;
                case "UploadFormBuilderFile":
                    var folder = Directory.CreateDirectory(Path.Combine(_dataDir, "uploads", Caller(call)[2], Arg("fileType")));
                    File.WriteAllBytes(Path.Combine(folder.FullName, Path.GetFileName(Arg("fileName"))), Convert.FromBase64String(Arg("file")));
                    return null;
                case "GetCsvFilesToDownload":
                    var outbox = Path.Combine(_dataDir, "outbox", Caller(call)[2]);
                    var waiting = Directory.Exists(outbox) ? Directory.GetFiles(outbox, "*.csv").OrderBy(f => f) : Enumerable.Empty<string>();
                    return new XElement(result, waiting.Select(f => new XElement(Ns + "FormBuilderFileManagementVem",
                        new XElement(Ns + "Id", IdOf(f)),
                        new XElement(Ns + "FileName", Path.GetFileName(f)),
                        new XElement(Ns + "File", new XElement(Ns + "StoredObject", Convert.ToBase64String(File.ReadAllBytes(f)))))).ToList());
                case "UpdateFormBuilderFileManagementStatus":
                    var id = int.Parse(Arg("id"));
                    var partnerId = Caller(call)[2];
                    var file = id >= 1 && id <= _handedOut.Count ? _handedOut[id - 1] : null;
                    if (file == null || !File.Exists(file) || Path.GetFileName(Path.GetDirectoryName(file)) != partnerId)
                        throw new InvalidOperationException("No file " + id + " waits for partner " + partnerId);
                    if (Arg("status") == "Downloaded")
                    {
                        var done = Directory.CreateDirectory(Path.Combine(_dataDir, "downloaded", partnerId));
                        var target = Path.Combine(done.FullName, Path.GetFileName(file));
                        File.Delete(target);
                        File.Move(file, target);
                    }
                    return null;
                default:
                    throw new InvalidOperationException("Unknown call " + call.Name.LocalName);
            }
        }

        private int IdOf(string file)
        {
            if (!_handedOut.Contains(file))
                _handedOut.Add(file);
            return _handedOut.IndexOf(file) + 1;
        }

        /// <summary>The partner named by the call's user, who must be in partners.txt.</summary>
        private string[] Caller(XElement call)
        {
            var user = call.Element(Ns + "user");
            return FindPartner(p => p[0] == (string)user?.Element(Ns + "UserName") && p[2] == (string)user?.Element(Ns + "PartnerId"))
                ?? throw new InvalidOperationException("Unknown user");
        }

        private string[] FindPartner(Func<string[], bool> match)
        {
            return File.ReadAllLines(Path.Combine(_dataDir, "partners.txt"))
                .Select(line => line.Split(';').Select(field => field.Trim()).ToArray())
                .FirstOrDefault(p => p.Length == 4 && match(p));
        }
    }
}
