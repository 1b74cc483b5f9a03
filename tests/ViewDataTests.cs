/*
 * Tests ViewDataRegistry and ViewData, a single typed item. A template is an XML file with typed
 * items under a data element carrying a backup flag, plus relations that copy a written value to
 * another key. Each template becomes a child named after its file. Every test uses the static
 * MFPlatform.ViewDataRegistry, so the constructor removes all children and clears it first. The
 * tests cover defaults, type checks, change notices, copying along relation chains, refused
 * templates and relations, and backup and restore of items marked for backup.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Xml;
using Xunit;

namespace MIVELIA.DrView.BFW.Mainframe.Core.Tests
{
    /// <summary>A mutable, serializable, not cloneable view value that reports its changes.</summary>
    [Serializable]
    public class Note : INotifyPropertyChanged
    {
        private string text;

        /// <summary>
        /// The event field is not serialized, so a copy made through serialization starts with no
        /// subscribers.
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        public string Text
        {
            get { return text; }
            set
            {
                text = value;
                // The relation test expects later edits to Text on a written Note to reach the
                // related items as well.
                if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs("Text"));
            }
        }
    }

    public class ViewDataTests : PlatformTest
    {
        /// <summary>
        /// Attribute text that declares an item holding this assembly's Note type.
        /// </summary>
        private const string NOTE = "class=\"MIVELIA.DrView.BFW.Mainframe.Core.Tests.Note\" assembly=\"MainframeCore.Tests\"";
        private const string PATIENT = "<contents key=\"Name\" class=\"string\"/><contents key=\"Age\" class=\"System.Int32\"/>";

        /// <summary>
        /// One shared static instance; the constructor resets it before each test.
        /// </summary>
        private readonly ViewDataRegistry top = MFPlatform.ViewDataRegistry;

        public ViewDataTests()
        {
            RemoveTemplates();
            top.Clear();
        }

        private void RemoveTemplates()
        {
            // ToList copies the keys first, because RemoveRegistry changes the collection being
            // enumerated.
            foreach (string key in top.RegistryKeys.ToList())
            {
                top.RemoveRegistry(key);
            }
        }

        private static string Template(string name, string contents, string relations = "", string data = "<data backup=\"true\">")
        {
            // Template("S", PATIENT, Relation("Name", "X.Name")) writes S.xml as <viewdata><data
            // backup="true">…two contents…</data><relations><relation target="Name"
            // source="X.Name"/></relations></viewdata>.
            return WriteFile(name + ".xml", "<viewdata>" + data + contents + "</data><relations>" + relations + "</relations></viewdata>");
        }

        private static string Relation(string target, string source)
        {
            // The target is an item of the template being written, and the source is a
            // Template.Item key whose writes are copied to it.
            return "<relation target=\"" + target + "\" source=\"" + source + "\"/>";
        }

        [Fact]
        public void TemplateBuildsATypedChildWhoseChangesNotifyTheTopRegistry()
        {
            List<string> changes = new List<string>();
            PropertyChangedEventHandler handler = (s, e) => changes.Add(e.PropertyName);
            top.PropertyChanged += handler;
            try
            {
                top.SetViewDataTemplate(Template("Patient", PATIENT));
                // New items hold their type's default, "" for string and 0 for Int32, and keys
                // ignore case.
                Assert.Equal("", top["Patient.Name"]);
                Assert.Equal(0, top["patient.age"]);

                top["Patient.Name"] = "Sato";
                // A write through the top registry is expected to raise one PropertyChanged named
                // "DataMap".
                Assert.Equal(new[] { "DataMap" }, changes);
                top.DataMap["Patient.Age"] = 3;
                Assert.Equal(3, top["PATIENT.AGE"]);
                Assert.Equal("Sato", top.DataMap["Patient.Name"]);

                // A string is refused for the Int32 item. A key missing from the template is
                // accepted, and its type is recorded as object under the upper-cased key.
                Assert.Throws<ApplicationException>(() => top["Patient.Age"] = "three");
                top["Patient.Extra"] = 1.5;
                Assert.Equal(typeof(object), top.GetRegistry("Patient").Types["EXTRA"]);
                Assert.True(changes.Count >= 3);
            }
            finally
            {
                top.PropertyChanged -= handler;
            }
        }

        [Fact]
        public void ClearRestoresTemplateDefaultsAndDropsOnlyEmptiedChildren()
        {
            top.SetViewDataTemplate(Template("Patient", PATIENT));
            top["Patient.Name"] = "Sato";
            Registry serial = top.GetSerializedData();
            top["TopKey"] = 5;
            top["Free.X"] = 1;

            // Clear is expected to drop top-level values and the child it leaves empty (Free). It
            // keeps template children, reset to their defaults, and the earlier backup can still
            // be restored afterwards.
            top.Clear();

            Assert.Null(top["TopKey"]);
            Assert.Null(top.GetRegistry("Free"));
            Assert.NotNull(top.GetRegistry("Patient"));
            Assert.Equal("", top["Patient.Name"]);
            Assert.Equal(0, top["Patient.Age"]);
            top.SetSerializedData(serial);
            Assert.Equal("Sato", top["Patient.Name"]);
        }

        [Fact]
        public void TemplateErrorsAreRefused()
        {
            // Each must be refused: an empty key, an empty class, the same key twice differing
            // only in case, an unknown type, data without a backup attribute, and an empty path.
            string[] bad =
            {
                Template("EmptyKey", "<contents key=\"\" class=\"string\"/>"),
                Template("EmptyClass", "<contents key=\"A\" class=\"\"/>"),
                Template("Twice", "<contents key=\"A\" class=\"string\"/><contents key=\"a\" class=\"string\"/>"),
                Template("Unknown", "<contents key=\"A\" class=\"No.Such.Type\"/>"),
                Template("NoBackup", "<contents key=\"A\" class=\"string\"/>", "", "<data>"),
                "",
            };
            foreach (string file in bad)
            {
                Assert.Throws<ApplicationException>(() => top.SetViewDataTemplate(file));
            }
        }

        [Fact]
        public void WritesCopyToEveryRelatedKeyAlongChainsWithoutLooping()
        {
            // Src and Dst feed each other and End takes from Dst. A write to Src.Item must reach
            // Dst and End without coming back around the loop.
            top.SetViewDataTemplate(Template("Src", "<contents key=\"Item\" " + NOTE + "/>", Relation("Item", "Dst.Item")));
            top.SetViewDataTemplate(Template("Dst", "<contents key=\"Item\" " + NOTE + "/>", Relation("Item", "Src.Item")));
            top.SetViewDataTemplate(Template("End", "<contents key=\"Item\" " + NOTE + "/>", Relation("Item", "Dst.Item")));
            top.CreateRelations();
            top.CreateAllRelations();

            Note note = new Note { Text = "a" };
            top["Src.Item"] = note;
            Note dst = (Note)top["Dst.Item"];
            Assert.Equal("a", dst.Text);
            // Dst holds a copy rather than the written instance; Note is serializable but not
            // cloneable.
            Assert.NotSame(note, dst);
            Assert.Equal("a", ((Note)top["End.Item"]).Text);

            note.Text = "b";
            // Editing the written Note afterwards reaches both related items, while Src still
            // holds the very instance written.
            Assert.Equal("b", ((Note)top["Dst.Item"]).Text);
            Assert.Equal("b", ((Note)top["End.Item"]).Text);
            Assert.Same(note, top["Src.Item"]);
        }

        [Fact]
        public void RelationsToUnknownKeysOrOtherTypesAreRefused()
        {
            // Each relation alone must make CreateRelations fail: an unknown target, an unknown
            // source template, an unknown source item, and a string item fed from an Int32 one.
            string[] relations = { Relation("Nope", "S.Name"), Relation("Name", "Missing.Name"), Relation("Name", "S.Nope"), Relation("Name", "S.Age") };
            foreach (string relation in relations)
            {
                RemoveTemplates();
                top.SetViewDataTemplate(Template("S", PATIENT));
                top.SetViewDataTemplate(Template("T", PATIENT, relation));
                Assert.Throws<ApplicationException>(() => top.CreateRelations());
            }
        }

        [Fact]
        public void BackupHoldsOnlyBackupRegistriesAndRestoresIntoRelations()
        {
            top.SetViewDataTemplate(Template("Patient", PATIENT));
            top.SetViewDataTemplate(Template("Chart", "<contents key=\"Who\" class=\"string\"/>", Relation("Who", "Patient.Name"), "<data backup=\"false\">"));
            top.CreateRelations();
            top.CreateAllRelations();
            top["Patient.Name"] = "Sato";

            Registry serial = top.GetSerializedData();
            // Chart's data has backup="false", so the backup holds only Patient, under its
            // upper-cased key.
            Assert.Equal(new[] { "PATIENT" }, serial.RegistryKeys.ToArray());

            top["Patient.Name"] = "Ito";
            // CheckSerializedData only validates, so Chart.Who still shows the current value.
            // SetSerializedData then writes Patient, and the relation carries the value into
            // Chart.
            top.CheckSerializedData(serial);
            Assert.Equal("Ito", top["Chart.Who"]);

            top.SetSerializedData(serial);
            Assert.Equal("Sato", top["Patient.Name"]);
            Assert.Equal("Sato", top["Chart.Who"]);
        }

        [Fact]
        public void ArrayItemHoldingNullIsBackedUpAsAnEmptyArray()
        {
            top.SetViewDataTemplate(Template("Tags", "<contents key=\"List\" class=\"System.String[]\"/>"));
            top["Tags.List"] = null;

            top.SetSerializedData(top.GetSerializedData());
            // A null array value comes back from the backup as an empty array of the item's type.
            Assert.Equal(new string[0], top["Tags.List"]);
        }

        [Fact]
        public void RestoreRefusesUnknownKeysAndTypeMismatches()
        {
            top.SetViewDataTemplate(Template("Patient", PATIENT));
            Registry unknownRegistry = new Registry();
            // There are three bad backups: an unknown template, an unknown item, and a string for
            // an Int32 item. Check and restore refuse each one, and Age keeps its default of 0, so
            // nothing is written partway.
            unknownRegistry["Nope.Name"] = RegistryUtility.Serialize("x");
            Registry unknownItem = new Registry();
            unknownItem["Patient.Nope"] = RegistryUtility.Serialize("x");
            Registry otherType = new Registry();
            otherType["Patient.Age"] = RegistryUtility.Serialize("x");

            foreach (Registry serial in new[] { unknownRegistry, unknownItem, otherType })
            {
                Assert.Throws<ApplicationException>(() => top.CheckSerializedData(serial));
                Assert.Throws<ApplicationException>(() => top.SetSerializedData(serial));
            }
            Assert.Equal(0, top["Patient.Age"]);
        }

        private static XmlNode Contents(string key, string cls)
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml("<contents key=\"" + key + "\" class=\"" + cls + "\"/>");
            return doc.DocumentElement;
        }

        [Fact]
        public void ViewDataItemChecksTypesAndPassesNewValuesToItsRelations()
        {
            ViewData source = new ViewData("Main", Contents("age", "System.Int32"));
            ViewData target = new ViewData("Sub", Contents("age", "System.Int32"));
            // ToString gives the name plus the upper-cased key.
            Assert.Equal("Main.AGE", source.ToString());
            source.AddRelation(target);

            // Writing the source passes the value on to its related item, and a value of another
            // type is refused.
            source.Value = 5;
            Assert.Equal(5, target.Value);
            Assert.Throws<ApplicationException>(() => source.Value = "five");

            ViewData restored = new ViewData("Copy", Contents("age", "System.Int32"));
            // Passing false leaves the item at its default of 0, while passing true applies the
            // backed-up 5.
            restored.SetSerializedData(source.GetSerilizedData(), false);
            Assert.Equal(0, restored.Value);
            restored.SetSerializedData(source.GetSerilizedData(), true);
            Assert.Equal(5, restored.Value);

            ViewData tags = new ViewData("Main", Contents("tags", "System.String[]"));
            tags.Value = null;
            Assert.Equal(new string[0], RegistryUtility.Deserialize(tags.GetSerilizedData()));
        }

        [Fact]
        public void ViewDataItemRefusesBadContentsDoubleAndMistypedRelations()
        {
            ViewData source = new ViewData("Main", Contents("age", "System.Int32"));
            ViewData target = new ViewData("Sub", Contents("age", "System.Int32"));
            ViewData name = new ViewData("Sub", Contents("name", "string"));
            source.AddRelation(target);

            // Adding the same target twice, relating an item of another type, and restoring a
            // backup of another type are all refused. An empty key or an empty class is refused at
            // construction.
            Assert.Throws<ApplicationException>(() => source.AddRelation(target));
            Assert.Throws<ApplicationException>(() => source.AddRelation(name));
            Assert.Throws<ApplicationException>(() => source.SetSerializedData(name.GetSerilizedData(), false));
            Assert.Throws<ApplicationException>(() => new ViewData("Main", Contents("", "string")));
            Assert.Throws<ApplicationException>(() => new ViewData("Main", Contents("a", "")));
        }
    }
}
