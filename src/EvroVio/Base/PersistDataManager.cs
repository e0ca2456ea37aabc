/*
 * A keyed store of application values that is saved to and loaded from a file as one serialized
 * PersistData graph, in binary or XML form. PackData either stores a value whole or stores only
 * its type name plus selected property values. UnpackData reverses this by creating a new instance
 * of the recorded type and setting those properties back. Loading checks every type named in the
 * file through PersistBinder. Each manager's surrogate selector chains to the process-wide
 * GlobalSelector, so surrogates registered there apply to every file.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.ComponentModel;
using System.Collections.Generic;
using System.Windows.Forms;
using EvroVio.Serialization.Formatters;

namespace EvroVio.Base
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class PersistDataManager
    {
        static private SurrogateSelector _GlobalSelector = null;
        
        /// <summary>
        /// Created on first use and shared by every manager. Surrogates added here also reach
        /// managers that already exist, because each one chains to this instance.
        /// </summary>
        static public SurrogateSelector GlobalSelector
        {
            get
            {
                if (_GlobalSelector == null)
                {
                    _GlobalSelector = new SurrogateSelector();
                }

                return _GlobalSelector;
            }
        }

        /// <summary>
        /// The whole persisted graph. Data maps an id to a stored value or a PersistObject, and
        /// Properties maps the same id to property keys and their values.
        /// </summary>
        [Serializable]
        protected class PersistData
        {
            private Dictionary<string, object> _Data = null;
            private Dictionary<string, Dictionary<string, object>> _PropData = null;

            public Dictionary<string, object> Data
            {
                get { return _Data; }
            }

            public Dictionary<string, Dictionary<string, object>> Properties
            {
                get { return _PropData; }
            }

            public PersistData()
            {
                _Data = new Dictionary<string, object>();
                _PropData = new Dictionary<string, Dictionary<string, object>>();
            }
        }

        /// <summary>
        /// Stored in place of an object that was packed by its properties. It keeps only the
        /// assembly-qualified type name, which UnpackData resolves to build a fresh instance.
        /// </summary>
        [Serializable]
        protected class PersistObject
        {
            private string _Type = null;

            public string Type
            {
                get { return _Type; }
            }

            public PersistObject(object obj)
            {
                // A null object throws here, so packing by properties needs a real value.
                _Type = obj.GetType().AssemblyQualifiedName;
            }
        }
        
        /// <summary>
        /// Lets a data file name only strings, objects, structs (plain values and enums too), arrays,
        /// the generic collections, drawing types and the application's own types (outside the
        /// global assembly cache): no other framework type is built from a file.
        /// </summary>
        private class PersistBinder : SerializationBinder
        {
            /// <summary>
            /// Resolves the name as written in the file and throws if the type cannot be loaded. It
            /// then refuses any type that Allowed rejects, so deserialization stops before that
            /// object is built.
            /// </summary>
            public override Type BindToType(string assemblyName, string typeName)
            {
                Type t = Type.GetType(typeName + ", " + assemblyName, true);

                if (!Allowed(t))
                {
                    throw new SerializationException("Type " + t.AssemblyQualifiedName + " may not be read from a data file.");
                }

                return t;
            }

            /// <summary>
            /// Arrays are judged by their element type. Generic types need every type argument
            /// allowed, and then their own definition must pass the checks below. Example:
            /// List&lt;Font&gt; passes because List is in System.Collections.Generic and Font comes
            /// from the drawing assembly, while an array of a cached non-drawing class is refused.
            /// </summary>
            private static bool Allowed(Type t)
            {
                if (t.IsArray)
                {
                    return Allowed(t.GetElementType());
                }

                if (t.IsGenericType)
                {
                    foreach (Type a in t.GetGenericArguments())
                    {
                        if (!Allowed(a))
                        {
                            return false;
                        }
                    }
                }

                if (t.Assembly == typeof(object).Assembly)
                {
                    // Mono loads mscorlib from outside the cache.
                    return t.IsValueType || (t == typeof(string)) || (t == typeof(object)) || (t.Namespace == "System.Collections.Generic");
                }

                return t.IsValueType || (t.Assembly == typeof(System.Drawing.Font).Assembly) || !t.Assembly.GlobalAssemblyCache;
            }
        }

        private string _FileName;
        private PersistDataFormat _Format;
        private SurrogateSelector _Selector;
        private PersistDataManager.PersistData _Data;

        public PersistDataManager(string fileName)
            : this(fileName, PersistDataFormat.Default, false)
        {
        }

        public PersistDataManager(string fileName, bool loadNow)
            : this(fileName, PersistDataFormat.Default, loadNow)
        {
        }

        /// <summary>
        /// The selector is chained to GlobalSelector before any load, so an immediate Load already
        /// sees the global surrogates.
        /// </summary>
        public PersistDataManager(string fileName, PersistDataFormat format, bool loadNow)
        {
            _FileName = fileName;
            _Format = format;
            _Selector = new SurrogateSelector();
            _Data = new PersistData();
            
            _Selector.ChainSelector(GlobalSelector);

            if (loadNow)
            {
                Load();
            }
        }

        public void PackData(string id, object data)
        {
            PackData(id, data, null);            
        }

        /// <summary>
        /// With properties null, the value itself is stored under the id and must be serializable.
        /// With a properties array, even an empty one, a PersistObject is stored instead. Each
        /// entry names a property to read, optionally prefixed by a type name and '|' to read it
        /// through that type; for example "Ns.Base, Asm|Size" reads Size as declared on Ns.Base.
        /// Properties that cannot be resolved or read are skipped silently.
        /// </summary>
        public void PackData(string id, object data, params string[] properties)
        {
            if (properties == null)
            {
                _Data.Data[id] = data;
            }
            else
            {
                // Replaces any earlier value under this id. When the array is empty, the id's
                // stored property values are left as they were.
                _Data.Data[id] = new PersistObject(data);

                if (properties.Length > 0)
                {
                    Type t = data.GetType();
                    string stype = null, sprop = null;
                    Type dt = t;
                    int i;
                    Dictionary<string, object> props = new Dictionary<string,object>(properties.Length);

                    foreach (string p in properties)
                    {
                        sprop = p;
                        dt = t;

                        try
                        {
                            if ((i = sprop.LastIndexOf('|')) > -1)
                            {
                                stype = sprop.Substring(0, i);
                                sprop = sprop.Substring(i + 1);
                                dt = Type.GetType(stype);
                            }

                            // The key keeps the full entry text, type prefix included, so
                            // UnpackData can split it the same way.
                            props[p] = dt.GetProperty(sprop).GetValue(data, null);
                        }
                        catch
                        {
                        }
                    }

                    {
                        Dictionary<string, object> d;

                        // Keys from an earlier pack that this call did not read are carried over,
                        // so packs of one id with different property lists add up instead of
                        // forgetting earlier ones.
                        if (_Data.Properties.ContainsKey(id))
                        {
                            d = _Data.Properties[id];

                            foreach (string key in d.Keys)
                            {
                                if (!props.ContainsKey(key))
                                {
                                    props.Add(key, d[key]);
                                }
                            }
                        }

                        _Data.Properties[id] = props;
                    }
                }
            }
        }

        public object UnpackData(string id)
        {
            return UnpackData(id, null);            
        }

        public object UnpackData(string id, params string[] properties)
        {
            return UnpackData(id, null, properties);
        }

        public object UnpackData(string id, object data)
        {
            return UnpackData(id, data, null);
        }

        /// <summary>
        /// When data is null, the stored value is used; a PersistObject entry becomes a new
        /// instance of its recorded type, made with its parameterless constructor. A
        /// caller-supplied object is filled in place, and the stored value is not read. Stored
        /// properties are set on the object: all of them when properties is null, otherwise only
        /// keys equal to a listed entry, including any type prefix. Unknown ids, missing properties
        /// and failing setters are skipped, so the result may be null or only partly restored.
        /// </summary>
        public object UnpackData(string id, object data, params string[] properties)
        {
            bool unpackAll = (properties == null);

            if (data == null)
            {
                if (_Data.Data.ContainsKey(id))
                {
                    data = _Data.Data[id];

                    if (data is PersistObject)
                    {
                        PersistObject po = (PersistObject)data;
                        Type t = Type.GetType(po.Type);

                        data = t.Assembly.CreateInstance(t.FullName);
                    }
                }
            }

            if ((data != null) && _Data.Properties.ContainsKey(id))
            {
                Type t = data.GetType();
                string stype = null, sprop = null;
                Type dt = t;
                int i;
                Dictionary<string, object> props = _Data.Properties[id];
                Dictionary<string, object>.KeyCollection keys = props.Keys;
                List<string> skeys = new List<string>();

                if (properties != null)
                {
                    skeys.AddRange(properties);
                }

                foreach (string key in keys)
                {
                    if (unpackAll || skeys.Contains(key))
                    {
                        sprop = key;
                        dt = t;
                    
                        try
                        {
                            if ((i = sprop.LastIndexOf('|')) > -1)
                            {
                                stype = sprop.Substring(0, i);
                                sprop = sprop.Substring(i + 1);
                                dt = Type.GetType(stype);
                            }

                            dt.GetProperty(sprop).SetValue(data, props[key], null);
                        }
                        catch
                        {
                        }
                    }
                }
            }

            return data;
        }

        public string[] GetDataList()
        {
            return GetDataList(null);
        }

        /// <summary>
        /// A null or empty filter returns every id. Otherwise one leading and one trailing '*' are
        /// the only wildcards, and matching is case-sensitive. Both wildcards mean contains, a
        /// leading one means ends with, a trailing one means starts with, and none means an exact
        /// match. Example: "win*" keeps "window1" and "win" but not "Window1", and a lone "*"
        /// becomes an empty pattern that every id contains.
        /// </summary>
        public string[] GetDataList(string filter)
        {
            Dictionary<string, object>.KeyCollection keys = _Data.Data.Keys;

            if (string.IsNullOrEmpty(filter))
            {
                string[] list = new string[_Data.Data.Keys.Count];

                keys.CopyTo(list, 0);

                return list;
            }
            else
            {
                bool bInitWild = (filter[0] == '*'), bEndWild = (filter[filter.Length - 1] == '*');

                if (bInitWild)
                {
                    filter = filter.Substring(1);
                }

                if (bEndWild && (filter.Length > 0))
                {
                    filter = filter.Substring(0, filter.Length - 1);
                }

                List<string> combo = new List<string>();

                foreach (string key in keys)
                {
                    if (bInitWild && (bEndWild != false))
                    {
                        if (key.Contains(filter))
                        {
                            combo.Add(key);
                        }
                    }
                    else if (bInitWild)
                    {
                        if (key.EndsWith(filter))
                        {
                            combo.Add(key);
                        }
                    }
                    else if (bEndWild)
                    {
                        if (key.StartsWith(filter))
                        {
                            combo.Add(key);
                        }
                    }
                    else if (key == filter)
                    {
                        combo.Add(key);
                    }
                }

                return combo.ToArray();
            }
        }

        public void Load()
        {            
            LoadFrom(_FileName);
        }

        public void LoadFrom(string fileName)
        {
            LoadFrom(fileName, true);
        }

        /// <summary>
        /// A missing file, or an extension that matches no format, leaves the store untouched. With
        /// replace, the loaded graph becomes the store. Otherwise each loaded id overwrites the
        /// same id in both maps, whole property maps included, and other ids stay. A file whose
        /// root is not PersistData is ignored, and read or binding errors propagate after the
        /// stream is closed.
        /// </summary>
        public void LoadFrom(string fileName, bool replace)
        {
            if (File.Exists(fileName))
            {
                IFormatter formatter = GetFormatter(fileName);
            
                if (formatter != null)
                {
                    FileStream fs = File.OpenRead(fileName);
                    formatter.SurrogateSelector = _Selector;
                    // The binder is set only for loading, so every type named in the file passes
                    // through PersistBinder before it is created.
                    formatter.Binder = new PersistBinder();
                    object o;

                    try
                    {
                        o = formatter.Deserialize(fs);
                    }
                    finally
                    {
                        fs.Close();
                    }

                    if ((o != null) && (o is PersistData))
                    {
                        PersistData data = o as PersistData;

                        if (replace)
                        {
                            _Data = data;
                        }
                        else
                        {
                            Dictionary<string, object> d_main = _Data.Data;
                            Dictionary<string, Dictionary<string, object>> d_props = _Data.Properties;
                            Dictionary<string, object> data_main = data.Data;
                            Dictionary<string, Dictionary<string, object>> data_props = data.Properties;

                            foreach (string key in data_main.Keys)
                            {
                                d_main[key] = data_main[key];
                            }

                            foreach (string key in data_props.Keys)
                            {
                                d_props[key] = data_props[key];
                            }
                        }
                    }
                }
            }
        }

        public void Save()
        {     
            SaveTo(_FileName);
        }

        /// <summary>
        /// An extension that matches no format writes nothing. Every stored value, including values
        /// packed whole by PackData, must be serializable by the chosen formatter.
        /// </summary>
        public void SaveTo(string fileName)
        {
            IFormatter formatter = GetFormatter(fileName);

            if (formatter != null)
            {
                MemoryStream ms = new MemoryStream();
                formatter.SurrogateSelector = _Selector;

                // The file is written only once the whole store has serialized.
                formatter.Serialize(ms, _Data);
                File.WriteAllBytes(fileName, ms.ToArray());
            }
        }

        /// <summary>
        /// An explicit format wins. Default chooses by extension, ignoring case: .dat for binary
        /// and .xml for XML. Any other extension yields null, which makes Load and Save do nothing.
        /// Both formatters share this manager's selector and a context marked with all states.
        /// </summary>
        private IFormatter GetFormatter(string fileName)
        {
            IFormatter formatter = null;
            PersistDataFormat format = _Format;

            if (format == PersistDataFormat.Default)
            {
                switch (Path.GetExtension(fileName).ToLower())
                {
                    case ".dat":
                        format = PersistDataFormat.Binary;
                        break;
                    case ".xml":
                        format = PersistDataFormat.Xml;
                        break;
                }
            }

            switch (format)
            {
                case PersistDataFormat.Binary:
                {
                    formatter = new BinaryFormatter(_Selector, new StreamingContext(StreamingContextStates.All));
                    break;
                }
                case PersistDataFormat.Xml:
                {
                    formatter = new XmlFormatter(_Selector, new StreamingContext(StreamingContextStates.All));
                    break;
                }
            }

            return formatter;
        }
    }
}
