// Stand-in for the SMS gateway: SOAP 1.1 RPC/encoded over HTTP on 127.0.0.1, answering unicast and broadcast.
// It checks the AuthHeader against its own username and password, and writes each message it accepts as a
// line of JSON (operation, number, sender id, type, text, long-message octets) to its messages file.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Security;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Xml.Linq;

class SmsGateway
{
    readonly string username;
    readonly string password;
    readonly string messagesFile;
    int lastId;

    public SmsGateway(string username, string password, string messagesFile)
    {
        this.username = username;
        this.password = password;
        this.messagesFile = messagesFile;
    }

    public void Listen(int port)
    {
        var listener = new HttpListener();
        listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        listener.Start();
        Console.WriteLine("SMS gateway stand-in listening on 127.0.0.1:" + port + ", messages in " + messagesFile);
        while (true)
        {
            HttpListenerContext context = listener.GetContext();
            ThreadPool.QueueUserWorkItem(_ => Serve(context));
        }
    }

    void Serve(HttpListenerContext context)
    {
        string operation = null;
        string answer;
        try
        {
            XElement body = XDocument.Load(context.Request.InputStream).Root.Elements().First(e => e.Name.LocalName == "Body");
            XElement call = body.Elements().First();
            operation = call.Name.LocalName;
            if (operation != "unicast" && operation != "broadcast")
            {
                throw new InvalidOperationException("operation " + operation + " is not offered");
            }
            // the Sms part is inline or referenced by href="#id"
            XElement sms = call.Elements().First();
            string href = (string)sms.Attribute("href");
            if (href != null)
            {
                sms = body.Descendants().First(e => (string)e.Attribute("id") == href.Substring(1));
            }
            XElement header = body.Parent.Descendants().FirstOrDefault(e => e.Name.LocalName == "AuthHeader");
            answer = Send(operation, header, name => (string)sms.Elements().FirstOrDefault(e => e.Name.LocalName == name) ?? "");
        }
        catch (Exception e) when (e is InvalidOperationException || e is System.Xml.XmlException)
        {
            Reply(context, 500, "<SOAP-ENV:Fault><faultcode>SOAP-ENV:Client</faultcode><faultstring>" + SecurityElement.Escape(e.Message) + "</faultstring></SOAP-ENV:Fault>");
            return;
        }
        string part = operation == "unicast" ? "return" : "broadcastResponse";
        Reply(context, 200, "<ns1:" + operation + "Response xmlns:ns1=\"urn:" + operation + "\"><" + part + " xsi:type=\"xsd:string\">" + answer + "</" + part + "></ns1:" + operation + "Response>");
    }

    string Send(string operation, XElement header, Func<string, string> field)
    {
        string Credential(string name) => (string)header?.Elements().FirstOrDefault(e => e.Name.LocalName == name);
        if (Credential("username") != username || Credential("password") != password)
        {
            return "1#!#Authentication failed";
        }
        string[] numbers = field("phoneNumber").Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
        if (numbers.Length == 0 || (operation == "unicast" && numbers.Length > 1))
        {
            return "2#!#Invalid phone number";
        }
        if (field("message") == "")
        {
            return "3#!#Empty message";
        }
        int id = Interlocked.Increment(ref lastId);
        lock (this)
        {
            foreach (string number in numbers)
            {
                File.AppendAllText(messagesFile, JsonSerializer.Serialize(new
                {
                    id,
                    operation,
                    number,
                    senderId = field("senderId"),
                    type = field("sms_type_id"),
                    text = field("message"),
                    octets = field("unicodeMessage")
                }) + "\n");
            }
        }
        return "0#!#" + id;
    }

    static void Reply(HttpListenerContext context, int status, string body)
    {
        byte[] bytes = Encoding.UTF8.GetBytes("<?xml version=\"1.0\" encoding=\"UTF-8\"?><SOAP-ENV:Envelope xmlns:SOAP-ENV=\"http://schemas.xmlsoap.org/soap/envelope/\" "
            + "xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" "
            + "SOAP-ENV:encodingStyle=\"http://schemas.xmlsoap.org/soap/encoding/\"><SOAP-ENV:Body>" + body + "</SOAP-ENV:Body></SOAP-ENV:Envelope>");
        context.Response.StatusCode = status;
        context.Response.ContentType = "text/xml; charset=utf-8";
        context.Response.OutputStream.Write(bytes);
        context.Response.Close();
    }
}
