/*
 * Round-trips HashtableSerailizable through XmlSerializer as the SoundList property of
 * StoredSettings, checking the element layout and that the properties around it survive. Values
 * added as booleans are read back as the strings "True" and "False".
 */
using System.IO;
using System.Xml.Serialization;
using TellaRix.HelperClasses;
using Xunit;

namespace TellaRix.Tests
{
    /// <summary>
    /// The per-contact sound setting, stored as the settings file stores its SoundList: a property
    /// of the settings element.
    /// </summary>
    public class SoundListTests
    {
        /// <summary>
        /// SoundList sits between two other properties, so the tests can see whether reading the
        /// list leaves the reader where LastPassword is read.
        /// </summary>
        public class StoredSettings
        {
            public string LastUsername { get; set; }
            public HashtableSerailizable SoundList { get; set; }
            public string LastPassword { get; set; }
        }

        [Fact]
        public void WhatWriteXmlWritesReadXmlReadsBack()
        {
            var sounds = new HashtableSerailizable();
            sounds.Add("ann", true);
            sounds.Add("bob", false);
            var serializer = new XmlSerializer(typeof(StoredSettings));
            var file = new StringWriter();
            serializer.Serialize(file, new StoredSettings { LastUsername = "ann", SoundList = sounds });

            var read = (StoredSettings)serializer.Deserialize(new StringReader(file.ToString()));

            // Line breaks and spaces are removed so the check does not depend on indentation.
            Assert.Contains("<dictionary><item><key>", file.ToString().Replace("\r", "").Replace("\n", "").Replace(" ", ""));
            Assert.Equal("ann", read.LastUsername);
            Assert.Equal(2, read.SoundList.Count);
            // The value comes back as text, not as the bool that was added.
            Assert.Equal("True", read.SoundList["ann"]);
            Assert.Equal("False", read.SoundList["bob"]);
        }

        [Fact]
        public void PropertiesAfterTheListAreReadBackWhetherItIsEmptyOrNot()
        {
            var serializer = new XmlSerializer(typeof(StoredSettings));
            // Both an empty list and a one-entry list must still let LastPassword, which is
            // written after the list, be read back.
            foreach (int count in new[] { 0, 1 })
            {
                var sounds = new HashtableSerailizable();
                if (count > 0)
                    sounds.Add("ann", true);
                var file = new StringWriter();
                serializer.Serialize(file, new StoredSettings { SoundList = sounds, LastPassword = "secret" });

                var read = (StoredSettings)serializer.Deserialize(new StringReader(file.ToString()));

                Assert.Equal(count, read.SoundList.Count);
                Assert.Equal("secret", read.LastPassword);
            }
        }
    }
}
