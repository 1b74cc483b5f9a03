/*
 * Tests Registry. Dotted keys walk into child registries without regard to case. Duplicate or
 * malformed keys are refused, and so is any change while IsUpdatable is false. GetSerializedData
 * turns values into streams for a backup and SetSerializedData rebuilds them. The last test also
 * round-trips a whole registry through BinaryFormatter bytes.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using Xunit;

namespace MIVELIA.DrView.BFW.Mainframe.Core.Tests
{
    public class RegistryTests : PlatformTest
    {
        private class NotSerializable
        {
        }

        [Fact]
        public void ValuesLiveUnderDottedCaseInsensitiveKeys()
        {
            Registry reg = new Registry();
            reg["app.Name"] = "core";
            // "app.Name" can be read back as "APP.name", and its first segment names a child
            // registry "app".
            Assert.Equal("core", reg["APP.name"]);
            Assert.Equal("core", reg.GetRegistry("app")["NAME"]);
            // Reading through a branch that does not exist gives null rather than throwing.
            Assert.Null(reg["missing.level.key"]);

            reg.AddRegistry("x.y", new Registry());
            reg["X.Y.Z"] = 1;
            Assert.Equal(1, reg.GetRegistry("x.y")["z"]);
            Assert.True(reg.Remove("x.y.z"));
            Assert.True(reg.RemoveRegistry("x.y"));
            Assert.Null(reg.GetRegistry("x.y"));
            // Removing "x.y" leaves its parent "x" in place.
            Assert.NotNull(reg.GetRegistry("x"));

            reg.Clear();
            Assert.Empty(reg);
            Assert.Equal(0, reg.RegistryCount);
        }

        [Fact]
        public void RefusesExistingKeysBadKeysAndWritesWhenNotUpdatable()
        {
            Registry reg = new Registry();
            reg.Add("a.b", 1);
            Assert.Throws<ApplicationException>(() => reg.Add("A.B", 2));
            // AddRegistry is refused when the name exists ("a" was made by Add("a.b")) or when the
            // child is null. A key with a leading dot is refused too.
            Assert.Throws<ApplicationException>(() => reg.AddRegistry("a", new Registry()));
            Assert.Throws<ApplicationException>(() => reg.AddRegistry("c", null));
            Assert.Throws<ApplicationException>(() => reg[".x"] = 1);

            reg.IsUpdatable = false;
            // A write refused because the registry is not updatable wraps an inner
            // ApplicationException. The final asserts show that nothing was written or removed.
            ApplicationException ex = Assert.Throws<ApplicationException>(() => reg["k"] = 1);
            Assert.IsType<ApplicationException>(ex.InnerException);
            Assert.Throws<ApplicationException>(() => reg.Add("k", 1));
            Assert.Throws<ApplicationException>(() => reg.Remove("a.b"));
            Assert.Throws<ApplicationException>(() => reg.RemoveRegistry("a"));
            Assert.Null(reg["k"]);
            Assert.Equal(1, reg["a.b"]);
        }

        [Fact]
        public void BackupRoundTripsValuesAndChildrenLeavingOutEmptyBranches()
        {
            Registry reg = new Registry();
            reg["top"] = "t";
            reg["child.value"] = 7;
            reg["child.none"] = null;
            reg.AddRegistry("empty", new Registry());

            Registry serial = reg.GetSerializedData();
            // The empty child is left out of the backup and each value is held as a Stream. On
            // restore, the null value still keeps its key "NONE".
            Assert.Null(serial.GetRegistry("empty"));
            Assert.IsAssignableFrom<Stream>(serial["top"]);

            Registry restored = new Registry();
            restored.SetSerializedData(serial);
            Assert.Equal("t", restored["top"]);
            Assert.Equal(7, restored["child.value"]);
            Assert.True(restored.GetRegistry("child").ContainsKey("NONE"));
            Assert.Throws<ApplicationException>(() => restored.SetSerializedData(null));
        }

        [Fact]
        public void UnserializableValueIsSkippedWithAWarning()
        {
            ProbeLogger logger = RegisterLogger();
            Registry reg = new Registry();
            reg["bad"] = new NotSerializable();
            reg["good"] = 1;

            Registry serial = reg.GetSerializedData();

            Assert.False(serial.ContainsKey("BAD"));
            Assert.True(serial.ContainsKey("GOOD"));
            // The unserializable value is left out rather than failing the backup. A FrameEventLog
            // warning names its upper-cased key, "[BAD]".
            Assert.Contains(logger.Snapshot(), l => l.StartsWith("FrameEventLog|Warning|") && l.Contains("[BAD]"));
        }

        [Fact]
        public void SerializedRegistryBytesTurnBackIntoAnEqualRegistry()
        {
            Registry reg = new Registry();
            reg["name"] = "n";
            reg["a.b.c"] = 3;

            byte[] bytes = Utility.SerializeRegistry(reg);
            Registry copy = (Registry)new BinaryFormatter().Deserialize(new MemoryStream(bytes));

            Assert.Equal("n", copy["name"]);
            Assert.Equal(3, copy["a.b.c"]);
            // After binary deserialization the key names are upper case, and "A" is the only child
            // at the top level.
            Assert.Equal(new[] { "A" }, copy.RegistryKeys.ToArray());
            // The nested value is a stream in the copy's backup, and Deserialize turns it back
            // into 3. Restoring the original's backup into the copy is expected not to throw.
            Assert.Equal(3, RegistryUtility.Deserialize(copy.GetSerializedData().GetRegistry("A.B")["C"] as Stream));
            copy.SetSerializedData(reg.GetSerializedData());
        }
    }
}
