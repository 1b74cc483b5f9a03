/*
 * Tests helper functions: joining key segments, listing and sorting files, resolving types from
 * several sources, and exact type checks. It also covers splitting keys and action paths,
 * flattening a registry to its leaf values, and the call order of an entry plug's registration
 * steps. Files go under the shared temp folder.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using MIVELIA.DrView.BFW.Mainframe.Core.Event;
using Xunit;

namespace MIVELIA.DrView.BFW.Mainframe.Core.Tests
{
    public class UtilityTests : PlatformTest
    {
        /// <summary>
        /// Records the order in which OnRegist calls the three overrides.
        /// </summary>
        private class Plug : AbstractEntryPlug
        {
            public readonly List<string> Calls = new List<string>();

            protected override void RegistOthers() { Calls.Add("others"); }

            protected override void RegistPanelLayout() { Calls.Add("layout"); }

            protected override void RegistLiveModule() { Calls.Add("live"); }
        }

        [Fact]
        public void KeysAreJoinedAndFilesFoundByExactExtensionAndSorted()
        {
            Assert.Equal("a.b.c", Utility.BuildUpKeyString("a", "b", "c"));
            // An empty segment is skipped, so no leading dot appears.
            Assert.Equal("b", Utility.BuildUpKeyString("", "b"));

            string dir = Path.Combine(TempDir, "files");
            Directory.CreateDirectory(Path.Combine(dir, "sub"));
            // "c.xmlx" checks that "*.xml" matches the exact extension, since a .NET wildcard
            // search with a three-letter extension can also match longer ones. "sub/e.xml" checks
            // that the subfolder is searched only with AllDirectories.
            foreach (string name in new[] { "b.xml", "a.xml", "c.xmlx", "d.txt", "sub/e.xml" })
            {
                File.WriteAllText(Path.Combine(dir, name), "");
            }
            FileInfo[] top = Utility.GetFiles(dir, "*.xml", SearchOption.TopDirectoryOnly);
            List<FileInfo> all = Utility.GetFiles(dir, "*.xml", SearchOption.AllDirectories).ToList();
            Utility.SortFileList(all);

            // The top-level result is sorted in the test itself because its order is not asserted.
            // The full list relies on SortFileList to put e.xml last.
            Assert.Equal(new[] { "a.xml", "b.xml" }, top.Select(f => f.Name).OrderBy(n => n));
            Assert.Equal(new[] { "a.xml", "b.xml", "e.xml" }, all.Select(f => f.Name));
        }

        [Fact]
        public void TypesResolveFromEachSourceAndAreCheckedExactly()
        {
            // Types come from five sources: a null assembly for a core type, an assembly file
            // name, a full assembly name, an assembly referenced by one passed to
            // RegistReferencedAssembly, and a path to the example executable.
            Assert.Equal(typeof(int), RegistryUtility.GetType(null, "System.Int32"));
            Assert.Equal(typeof(Note), RegistryUtility.GetType("MainframeCore.Tests.dll", typeof(Note).FullName));
            Assert.Equal(typeof(XmlDocument), RegistryUtility.GetType(typeof(XmlDocument).Assembly.FullName, "System.Xml.XmlDocument"));
            RegistryUtility.RegistReferencedAssembly(typeof(Registry).Assembly);
            Assert.Equal("System.Drawing.Point", RegistryUtility.GetType("System.Drawing.dll", "System.Drawing.Point").FullName);
            Assert.Equal("Example.ConsoleLogger", RegistryUtility.GetType(PlatformTests.ExamplePath(), "Example.ConsoleLogger").FullName);
            // A missing assembly file is expected to surface as FileNotFoundException.
            Assert.Throws<FileNotFoundException>(() => RegistryUtility.GetType("NoSuchAssembly.dll", "X"));

            // Null passes for any type and any value passes for object. The check is exact,
            // though: ArgumentNullException is not accepted as ArgumentException even though it
            // derives from it.
            Assert.True(RegistryUtility.CheckType(null, typeof(int)));
            Assert.True(RegistryUtility.CheckType("s", typeof(object)));
            Assert.True(RegistryUtility.CheckType(1, typeof(int)));
            Assert.False(RegistryUtility.CheckType(new ArgumentNullException(), typeof(ArgumentException)));
        }

        [Fact]
        public void KeysNamesAndAttributesAreSplitApart()
        {
            // Only the first dot splits the key, and null gives null.
            Assert.Equal(new[] { "a", "b.c" }, RegistryUtility.SeparateKey("a.b.c"));
            Assert.Equal(new[] { "a" }, RegistryUtility.SeparateKey("a"));
            Assert.Null(RegistryUtility.SeparateKey(null));

            XmlDocument doc = new XmlDocument();
            doc.LoadXml("<n key=\"k\" value=\"v\"/>");
            Hashtable attributes = RegistryUtility.XmlNodeToAttributes(doc.DocumentElement);
            Assert.Equal("k", attributes["key"]);
            Assert.Equal("v", attributes["value"]);

            // The last two segments become type and method, with the rest as the first part. With
            // only two segments, all three parts come back empty.
            Assert.Equal(new[] { "A.B.C", "Type", "Method" }, EventManagerUtil.SeparateNameType("A.B.C.Type.Method"));
            Assert.Equal(new[] { "", "", "" }, EventManagerUtil.SeparateNameType("Type.Method"));

            Registry param = new Registry();
            param["a.b"] = 1;
            param["a.c.d"] = "x";
            param["f.g"] = 2;
            Dictionary<string, string> bottom = EventManagerUtil.GetBottomMostRegistry(param);
            // The expected keys are A.C.D and F.G. Under A, which holds both a value and a child
            // registry, only the child's leaf appears. Values become strings, so 2 reads "2".
            Assert.Equal(new[] { "A.C.D", "F.G" }, bottom.Keys.OrderBy(k => k));
            Assert.Equal("2", bottom["F.G"]);
        }

        [Fact]
        public void EntryPlugRunsLiveModulesThenLayoutThenOthers()
        {
            Plug plug = new Plug();
            plug.OnRegist();
            // OnRegist calls the live-module step, then layout, then the rest.
            Assert.Equal(new[] { "live", "layout", "others" }, plug.Calls);
        }
    }
}
