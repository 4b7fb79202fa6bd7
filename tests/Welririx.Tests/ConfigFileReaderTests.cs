/*
 * Checks ConfigFileReader against temporary XML files: selecting nodes, reading and editing
 * attributes, inserting and removing elements and comments, and saving back to disk. A second
 * reader on the same path reports HasChanges once the file is rewritten. Errors from a missing
 * file or a deleted folder must reach the caller as the matching IO exceptions.
 */
using System;
using System.IO;
using System.Threading;
using Welririx.Core.Reports;
using Xunit;

namespace Welririx.Tests
{
    public class ConfigFileReaderTests
    {
        [Fact]
        public void AFileIsQueriedEditedSavedAndItsChangeNoticed()
        {
            string path = Path.Combine(Path.GetTempPath(), "config-" + Guid.NewGuid().ToString("N") + ".xml");
            File.WriteAllText(path, "<configuration><tasks><task name=\"a\" kind=\"1\"/><task name=\"b\"/></tasks></configuration>");
            ConfigFileReader reader = new ConfigFileReader(path);

            // The selection fills the indexer and Count, here with the two task elements.
            reader.SelectNodes("/configuration/tasks/task");
            Assert.Equal(2, reader.Count);
            Assert.Equal("1", reader[0].GetAttribute("kind"));
            reader[0].SetAttribute("kind", "2");
            reader[1].RemoveAttribute("name");
            reader.InsertElementAfter(reader[1], "<task name=\"c\"/>");
            reader.InsertCommentBefore(reader[0], "first");
            reader[0].Parent.AppendElement("<task name=\"d\"/>");
            // reader[1] still refers to "b", because the inserted "c" is not part of the
            // selection, so "b" is removed entirely.
            reader[1].Remove();
            reader.Save();

            string saved = File.ReadAllText(path);
            // Line breaks and indentation are stripped so the check does not depend on how Save
            // formats the file.
            Assert.Contains("<!--first--><task name=\"a\" kind=\"2\" /><task name=\"c\" /><task name=\"d\" />", saved.Replace("\r", "").Replace("\n", "").Replace("  ", ""));

            ConfigFileReader watched = new ConfigFileReader(path);
            File.WriteAllText(path, "<configuration/>");
            // Polls up to 50 times at 200 ms, about ten seconds, for the change to be noticed.
            for (int i = 0; i < 50 && !watched.HasChanges; i++) Thread.Sleep(200);
            Assert.True(watched.HasChanges);
            File.Delete(path);
        }

        [Fact]
        public void AnElementGoesAfterItsReferenceAndFailuresReachTheCaller()
        {
            string folder = Path.Combine(Path.GetTempPath(), "config-" + Guid.NewGuid().ToString("N"));
            string path = Path.Combine(folder, "tasks.xml");
            Directory.CreateDirectory(folder);
            File.WriteAllText(path, "<configuration><task name=\"a\"/><task name=\"b\"/></configuration>");
            ConfigFileReader reader = new ConfigFileReader(path);
            reader.SelectNodes("/configuration/task");

            // The new element comes first and the reference second, and "c" lands after "a".
            reader.InsertElementAfter((System.Xml.XmlElement)reader.CreateElement("task", "name=c"), reader[0]);
            Assert.Equal("<configuration><task name=\"a\" /><task name=\"c\" /><task name=\"b\" /></configuration>", reader.FirstChild.OuterXml);

            Assert.Throws<FileNotFoundException>(() => new ConfigFileReader(path + ".missing"));
            Directory.Delete(folder, true);
            // The reader was created before the folder was deleted; Save throws
            // DirectoryNotFoundException unwrapped.
            Assert.Throws<DirectoryNotFoundException>(() => reader.Save());
        }
    }
}
