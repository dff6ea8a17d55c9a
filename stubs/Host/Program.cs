// Host stand-in: a plain stand-in for the hosting server that loads MultiPlug extensions, which is
// not part of this project. It does the host's part for the Projector extension and no more: it
// keeps the configuration in a JSON file, runs the extension's lifecycle, routes events to
// subscriptions, and serves the extension's views over HTTP on 127.0.0.1. No page is rendered: a
// page is answered as the JSON that a renderer would get.
using MultiPlug.Base.Attribute;
using MultiPlug.Base.Exchange;
using MultiPlug.Base.Http;
using MultiPlug.Ext.Projector;
using MultiPlug.Extension.Core.Views;
using MultiPlug.Extension.Models;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using TorveBex.MultiPlug.Extension.Version1.Configuration;
using TorveBex.MultiPlug.Extension.Version1.WebViews;

namespace Host
{
    /// <summary>
    /// Keeps Configuration.Extensions in a JSON file.
    /// </summary>
    class FileConfigurator : IConfigurator
    {
        private readonly string m_Path;

        public event EventHandler<Configuration> ConfigurationUpdate;

        public FileConfigurator(string thePath)
        {
            m_Path = thePath;
        }

        public void ConfigurationLoad()
        {
            var Extensions = File.Exists(m_Path) ? JsonConvert.DeserializeObject<KeyValuesJson[]>(File.ReadAllText(m_Path)) : new KeyValuesJson[0];
            ConfigurationUpdate?.Invoke(this, new Configuration { Extensions = Extensions });
        }

        public void ConfigurationSave(Configuration Config)
        {
            File.WriteAllText(m_Path, JsonConvert.SerializeObject(Config.Extensions, Formatting.Indented));
        }
    }

    /// <summary>
    /// Usage: Host.exe [configuration file, default projector.json] [port, default 8080]. A line
    /// "quit" (or the end of input) saves the configuration, stops the extension and exits.
    /// </summary>
    class Program
    {
        const string Key = "MultiPlug.Ext.Projector";

        static readonly Projector Extension = new Projector();
        static readonly HashSet<Event> m_Wired = new HashSet<Event>();

        static void Main(string[] args)
        {
            var Configurator = new FileConfigurator(args.Length > 0 ? args[0] : "projector.json");
            var Port = args.Length > 1 ? args[1] : "8080";

            Configurator.ConfigurationUpdate += (sender, config) => Extension.Load(config.Extensions.Where(e => e.Key == Key).ToArray());
            AppDomain.CurrentDomain.UnhandledException += (sender, e) => Extension.OnUnhandledException(e);
            Extension.EventsUpdated += (sender, events) => Wire();
            Configurator.ConfigurationLoad();
            Extension.Initialise();
            Wire();
            Extension.Start();

            var Listener = new HttpListener();
            Listener.Prefixes.Add("http://127.0.0.1:" + Port + "/");
            Listener.Start();
            new Thread(() => { while (true) { var Context = Listener.GetContext(); Task.Run(() => Serve(Context)); } }) { IsBackground = true }.Start();
            Console.WriteLine("Host stand-in: http://127.0.0.1:" + Port + "/settings/ ; type quit to save and stop.");

            string Line;
            while ((Line = Console.ReadLine()) != null && Line.Trim() != "quit")
            {
            }
            var Saved = new KeyValuesJson { Key = Key, Values = JsonConvert.SerializeObject(Extension.Save()) };
            Configurator.ConfigurationSave(new Configuration { Extensions = new[] { Saved } });
            Extension.Stop();
            // The extension stops its devices' apps on other threads: give them a moment.
            Thread.Sleep(1000);
        }

        /// <summary>
        /// Wires each event whose Object raises groups, once: a group goes to every subscription
        /// whose Id is the Event's Id (never the group's).
        /// </summary>
        static void Wire()
        {
            lock (m_Wired)
            {
                foreach (var Event in Extension.Events.Where(e => e.Object != null && m_Wired.Add(e)).ToList())
                {
                    Event.Object.Update += (sender, group) =>
                    {
                        Console.WriteLine("EVENT " + Event.Id + ": " + string.Join(", ", group.Pairs.Select(p => p.Type + "=" + p.Value)));
                        Deliver(Event.Id, group);
                    };
                }
            }
        }

        static void Deliver(string theId, Group theGroup)
        {
            foreach (var Subscription in Extension.Subscriptions.Where(s => s.Id == theId && s.Object != null).ToList())
            {
                Subscription.Object.OnReceive(null, theGroup);
            }
        }

        /// <summary>
        /// /event/{id} delivers the posted pairs; /settings/{route}, /assets/{route} and
        /// /apps/{dashboard id} go to the views' controllers.
        /// </summary>
        static void Serve(HttpListenerContext theContext)
        {
            var Answer = theContext.Response;
            try
            {
                var Request = theContext.Request;
                var Path = Request.Url.AbsolutePath.Trim('/').Split(new[] { '/' }, 2);
                var Rest = Path.Length > 1 ? Path[1] : "";
                var Form = Pairs(new StreamReader(Request.InputStream).ReadToEnd());
                var Context = new ContextPost { QueryString = Pairs(Request.Url.Query.TrimStart('?')), FormData = Form, Request = Request.Url, Referrer = Request.UrlReferrer };
                ViewBase View = null;

                switch (Path[0])
                {
                    case "event":
                        Deliver(Rest, new Group { Id = Rest, Pairs = Form.Select(p => new Pair { Type = p.Key, Value = p.Value }).ToArray() });
                        Write(Answer, "text/plain", "delivered to " + Rest);
                        return;
                    case "settings":
                        View = Extension.Apps.Value.First(v => v.Type == ViewType.Settings);
                        break;
                    case "assets":
                        View = Extension.Apps.Value.First(v => v.Type == ViewType.Assets);
                        break;
                    case "apps":
                        View = Extension.Apps.Value.FirstOrDefault(v => v.Type == ViewType.App && v.Id.ToString() == Rest);
                        break;
                }
                var Result = View == null ? null : Call(View, Path[0] == "apps" ? "" : Rest, Request.HttpMethod, Context);

                if (Result == null)
                {
                    Answer.StatusCode = 404;
                }
                else if (Result.RawBytes != null)
                {
                    Answer.ContentType = Result.MediaType;
                    Answer.OutputStream.Write(Result.RawBytes, 0, Result.RawBytes.Length);
                }
                else if (Result.Location != null)
                {
                    Answer.StatusCode = (int)Result.StatusCode;
                    Answer.RedirectLocation = Result.Location.ToString();
                }
                else
                {
                    Answer.StatusCode = (int)Result.StatusCode;
                    Write(Answer, "application/json", Page(View, Rest, Result));
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
                Answer.StatusCode = 500;
                Write(Answer, "text/plain", e.ToString());
            }
            finally
            {
                Answer.Close();
            }
        }

        /// <summary>
        /// Finds the controller whose route is thePath (a route ending in "*" takes the rest of the
        /// path as Get's argument), sets its Context and calls Get or Post. A posted form is bound
        /// to Post's model by property name.
        /// </summary>
        static Response Call(ViewBase theView, string thePath, string theMethod, ContextPost theContext)
        {
            foreach (var Controller in theView.Controllers)
            {
                var Route = Controller.GetType().GetCustomAttribute<RouteAttribute>().Route.Trim('/');
                var IsPrefix = Route.EndsWith("*");
                if (IsPrefix ? !thePath.StartsWith(Route.TrimEnd('*')) : !Route.Equals(thePath, StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }
                var Method = Controller.GetType().GetMethod(theMethod == "POST" ? "Post" : "Get");
                if (Method == null)
                {
                    return null;
                }
                var Parameter = Method.GetParameters().FirstOrDefault();
                Controller.Context = theContext;
                return (Response)Method.Invoke(Controller, Parameter == null ? new object[0]
                    : new[] { IsPrefix ? thePath.Substring(Route.Length - 1) : Bind(Parameter.ParameterType, theContext.FormData) });
            }
            return null;
        }

        static object Bind(Type theType, IEnumerable<KeyValuePair<string, string>> theForm)
        {
            var Model = Activator.CreateInstance(theType);
            foreach (var Field in theForm)
            {
                var Property = theType.GetProperty(Field.Key, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
                if (Property != null)
                {
                    Property.SetValue(Model, Property.PropertyType == typeof(bool) ? Field.Value == "on" || Field.Value == "true" : Convert.ChangeType(Field.Value, Property.PropertyType));
                }
            }
            return Model;
        }

        /// <summary>
        /// What a renderer would get for the page: the Razor text, and the SettingsModel or
        /// WebAppModel with its layout, template id and model; with the page's events and
        /// subscriptions.
        /// </summary>
        static string Page(ViewBase theView, string thePath, Response theResult)
        {
            var IsApp = theView.Type == ViewType.App;
            var Layout = new GlobalView("Projector", new[] { "Projector" }, IsApp ? GlobalView.Location.App : GlobalView.Location.Settings,
                new List<KeyValuePair<string, ICollection<IViewCopy>>>(), new List<KeyValuePair<string, string>>(), Environment.UserName, Environment.MachineName, "/");
            Layout.BreadcrumbdAdd(theView.Name, IsApp ? theView.Id.ToString() : thePath);
            var Model = IsApp
                ? (object)new WebAppModel { LayoutModel = Layout, ExtensionTemplateId = theResult.Template.Key, ExtensionModel = theResult.Model, ExtensionModelType = theResult.ModelType, ExtensionName = "Projector" }
                : new SettingsModel { LayoutModel = Layout, ExtensionTemplateId = theResult.Template.Key, ExtensionModel = theResult.Model, ExtensionModelType = theResult.ModelType, ExtensionName = "Projector" };
            return JsonConvert.SerializeObject(new { Page = Model, Razor = theResult.Template.Value, theResult.Events, theResult.Subscriptions }, Formatting.Indented);
        }

        static List<KeyValuePair<string, string>> Pairs(string theEncoded)
        {
            return theEncoded.Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries).Select(p => p.Split(new[] { '=' }, 2))
                .Select(p => new KeyValuePair<string, string>(Decode(p[0]), p.Length > 1 ? Decode(p[1]) : "")).ToList();
        }

        static string Decode(string theText)
        {
            return Uri.UnescapeDataString(theText.Replace('+', ' '));
        }

        static void Write(HttpListenerResponse theAnswer, string theMediaType, string theText)
        {
            var Bytes = Encoding.UTF8.GetBytes(theText);
            theAnswer.ContentType = theMediaType + "; charset=utf-8";
            theAnswer.OutputStream.Write(Bytes, 0, Bytes.Length);
        }
    }
}
