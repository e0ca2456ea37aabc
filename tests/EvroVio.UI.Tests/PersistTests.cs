/*
 * Round-trips values through PersistDataManager in a binary file and an XML file, and through
 * XmlFormatter directly. Node builds an object graph in which one instance is reached three ways,
 * so a load can be checked for shared identity rather than copies. Point3 is not serializable and
 * gets through only with Point3Surrogate. Other tests cover unpacking chosen properties into an
 * existing object, wildcard filtering of stored ids, and refusal of types the store does not
 * build. The round-trip test writes to a fresh temporary name and deletes it in finally.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Runtime.Serialization;
using System.Windows.Forms;
using System.Xml;
using EvroVio.Base;
using EvroVio.Serialization.Formatters;
using Xunit;

namespace EvroVio.UI.Tests
{
    public class PersistTests
    {
        /// <summary>
        /// Serializable, so the stored tree can be saved; Shared lets several nodes refer to one
        /// instance.
        /// </summary>
        [Serializable]
        public class Node
        {
            public string Name;
            public List<Node> Children = new List<Node>();
            public Node Shared;
            public DayOfWeek Day;
            /// <summary>
            /// A double of 0.1 has no exact binary form, so an exact equal after loading shows no
            /// precision was lost.
            /// </summary>
            public double Weight;
        }

        public class Point3
        {
            /// <summary>
            /// Unlike Node it carries no [Serializable] attribute, so only a surrogate can carry
            /// it.
            /// </summary>
            public int X, Y, Z;
        }

        /// <summary>Serializes a Point3 (not serializable itself) as "X,Y,Z".</summary>
        class Point3Surrogate : ISerializationSurrogate
        {
            public void GetObjectData(object obj, SerializationInfo info, StreamingContext context)
            {
                Point3 p = (Point3)obj;
                // All three fields go under one key as comma-joined text: X=1, Y=2, Z=3 gives
                // "1,2,3".
                info.AddValue("xyz", p.X + "," + p.Y + "," + p.Z);
            }

            public object SetObjectData(object obj, SerializationInfo info, StreamingContext context, ISurrogateSelector selector)
            {
                // Splits on commas and reads the parts in X, Y, Z order, so "1,2,3" fills 1, 2 and
                // 3; a negative part such as "-4" still parses.
                string[] xyz = info.GetString("xyz").Split(',');
                // Fills the object the formatter passes in and returns that same instance.
                Point3 p = (Point3)obj;
                p.X = int.Parse(xyz[0]); p.Y = int.Parse(xyz[1]); p.Z = int.Parse(xyz[2]);
                return p;
            }
        }

        [Theory]
        [InlineData(".dat")]
        [InlineData(".xml")]
        public void AStoreComesBackEqualInEachFormat(string extension)
        {
            // A fresh name on each run; the extension picks the format.
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + extension);
            try
            {
                Node shared = new Node { Name = "shared", Day = DayOfWeek.Friday, Weight = 0.1 };
                Node root = new Node { Name = "root", Shared = shared };
                root.Children.Add(new Node { Name = "child", Shared = shared });
                // shared is now reached from root.Shared, from the child's Shared and as root's
                // second child: three paths to one object.
                root.Children.Add(shared);
                PersistDataManager store = new PersistDataManager(file);
                store.PackData("int", 42);
                // The angle brackets, ampersand and quotes check that text is escaped in the XML
                // format.
                store.PackData("text", "hello <world> & \"all\"");
                store.PackData("tree", root);
                // Only the named properties Text and Width are stored for the TextBox.
                store.PackData("box", new TextBox { Text = "typed", Width = 123 }, "Text", "Width");
                store.Save();

                // The second argument makes this store read the file, which the unpacks below
                // depend on.
                PersistDataManager loaded = new PersistDataManager(file, true);
                Assert.Equal(42, loaded.UnpackData("int"));
                Assert.Equal("hello <world> & \"all\"", loaded.UnpackData("text"));
                Node tree = (Node)loaded.UnpackData("tree");
                Assert.Equal("root", tree.Name);
                Assert.Equal(new[] { "child", "shared" }, tree.Children.ConvertAll(n => n.Name));
                // Assert.Same checks identity: all three references must lead to one loaded Node.
                Assert.Same(tree.Shared, tree.Children[1]);
                Assert.Same(tree.Shared, tree.Children[0].Shared);
                Assert.Equal(DayOfWeek.Friday, tree.Shared.Day);
                Assert.Equal(0.1, tree.Shared.Weight);
                TextBox box = (TextBox)loaded.UnpackData("box");
                Assert.Equal("typed", box.Text);
                Assert.Equal(123, box.Width);

                // The XML file must parse as an XML document, and the binary one must not.
                if (extension == ".xml")
                    new XmlDocument().Load(file);
                else
                    Assert.Throws<XmlException>(() => new XmlDocument().Load(file));

                // Loading into a store that holds the same ids takes the file's values.
                store.PackData("int", 7);
                store.LoadFrom(file, false);
                Assert.Equal(42, store.UnpackData("int"));

                // A framework type outside the plain values and collections is not built from a file.
                store.PackData("builder", new StringBuilder("text"));
                store.Save();
                // Save wrote the builder into the file, so reading the whole file back must fail.
                Assert.Throws<SerializationException>(() => new PersistDataManager(file, true));
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void PropertiesUnpackIntoAnExistingObject()
        {
            // Never saved, so the path only satisfies the constructor.
            PersistDataManager store = new PersistDataManager(Path.Combine(Path.GetTempPath(), "unused.xml"));
            store.PackData("box", new TextBox { Text = "stored", Width = 77, Name = "packed" }, "Text", "Width");
            TextBox existing = new TextBox { Text = "old", Width = 10, Name = "kept" };

            // Naming only Text applies just that property; the same instance comes back and Width
            // keeps 10.
            Assert.Same(existing, store.UnpackData("box", existing, "Text"));
            Assert.Equal("stored", existing.Text);
            Assert.Equal(10, existing.Width);
            // With no names, every stored property (Text and Width) is applied; Name was never
            // stored, so it stays "kept".
            store.UnpackData("box", existing);
            Assert.Equal(77, existing.Width);
            Assert.Equal("kept", existing.Name);
        }

        [Fact]
        public void TheDataListFiltersIds()
        {
            PersistDataManager store = new PersistDataManager("unused.dat");
            foreach (string id in new[] { "layout.main", "layout.float", "colors", "main.colors" })
                store.PackData(id, 1);

            // With no pattern all four ids are listed.
            Assert.Equal(4, store.GetDataList().Length);
            // A trailing * matches a prefix, a leading one a suffix, both a substring, and none
            // the whole id, so "colors" leaves out "main.colors"; results keep the order of
            // packing.
            Assert.Equal(new[] { "layout.main", "layout.float" }, store.GetDataList("layout*"));
            Assert.Equal(new[] { "colors", "main.colors" }, store.GetDataList("*colors"));
            Assert.Equal(new[] { "layout.main", "main.colors" }, store.GetDataList("*main*"));
            Assert.Equal(new[] { "colors" }, store.GetDataList("colors"));
        }

        [Fact]
        public void TheXmlFormatterUsesItsSurrogates()
        {
            SurrogateSelector selector = new SurrogateSelector();
            StreamingContext context = new StreamingContext(StreamingContextStates.All);
            // The surrogate is registered for Point3 under the same context the formatter is
            // given.
            selector.AddSurrogate(typeof(Point3), context, new Point3Surrogate());
            XmlFormatter formatter = new XmlFormatter(selector, context);
            // The null and the string check that the other entries of the array survive beside the
            // surrogate-written one.
            object[] graph = { new Point3 { X = 1, Y = 2, Z = 3 }, null, "end" };

            MemoryStream stream = new MemoryStream();
            formatter.Serialize(stream, graph);
            // The surrogate's text must appear as written in the UTF-8 output.
            Assert.Contains("1,2,3", System.Text.Encoding.UTF8.GetString(stream.ToArray()));
            stream.Position = 0;
            object[] back = (object[])formatter.Deserialize(stream);

            Point3 p = (Point3)back[0];
            Assert.Equal(new[] { 1, 2, 3 }, new[] { p.X, p.Y, p.Z });
            Assert.Null(back[1]);
            Assert.Equal("end", back[2]);
        }

        [Fact]
        public void AnObjectThatIsNotSerializableIsRefused()
        {
            PersistDataManager store = new PersistDataManager(Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xml"));
            store.PackData("point", new Point3());
            // Packing succeeds, but Save fails because Point3 has neither the attribute nor a
            // surrogate; an XmlFormatter with no selector refuses it the same way.
            Assert.Throws<SerializationException>(() => store.Save());
            Assert.Throws<SerializationException>(() => new XmlFormatter().Serialize(new MemoryStream(), new Point3()));
        }
    }
}
