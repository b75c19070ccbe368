// Stand-in for the phone platform (what Forms.Init and the renderers do), without pixels:
// Application.Properties saved to a file, and the system style the app uses (Device.Styles.ListItemTextStyle).
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using System.Xml;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace FormsPlatform
{
    /// <summary>Application.Properties kept in one file, with DataContractSerializer as the real platforms do.</summary>
    sealed class FileDeserializer : IDeserializer
    {
        readonly string _path;

        public FileDeserializer(string path)
        {
            _path = path;
        }

        public Task<IDictionary<string, object>> DeserializePropertiesAsync()
        {
            if (!File.Exists(_path))
            {
                return Task.FromResult<IDictionary<string, object>>(null);
            }
            using (var stream = File.OpenRead(_path))
            using (var reader = XmlDictionaryReader.CreateTextReader(stream, XmlDictionaryReaderQuotas.Max))
            {
                var serializer = new DataContractSerializer(typeof(Dictionary<string, object>));
                return Task.FromResult((IDictionary<string, object>)serializer.ReadObject(reader));
            }
        }

        public Task SerializePropertiesAsync(IDictionary<string, object> properties)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(_path)));
            var tmp = _path + ".tmp";
            using (var stream = File.Create(tmp))
            using (var writer = XmlDictionaryWriter.CreateTextWriter(stream))
            {
                new DataContractSerializer(typeof(Dictionary<string, object>))
                    .WriteObject(writer, new Dictionary<string, object>(properties));
            }
            if (File.Exists(_path))
            {
                File.Delete(_path);
            }
            File.Move(tmp, _path);
            return Task.CompletedTask;
        }
    }

    /// <summary>The platform's system style the app uses (Device.Styles.ListItemTextStyle), with a fixed font size.</summary>
    sealed class SystemResourcesProvider : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources()
        {
            var dict = new ResourceDictionary();
            void Add(string key, double size) =>
                dict[key] = new Style(typeof(Label)) { Setters = { new Setter { Property = Label.FontSizeProperty, Value = size } } };
            Add(Device.Styles.ListItemTextStyleKey, 16);
            return dict;
        }
    }
}
