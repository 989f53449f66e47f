/*
 * Reads two UpdateInfo XML files and reports whether the first holds a higher version than the
 * second. It also gives two folder helpers: one that clears a directory's contents and one that
 * copies a directory tree. CompareUpdaterVersions deserializes both files through ReadInfo and
 * returns the new file's info with IsNewer filled in.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using com.obrefen.mivatia.beautywall.core.Model;

namespace com.obrefen.mivatia.beautywall.core
{
    public static class DBWUpdater
    {
        public static UpdateInfo CompareUpdaterVersions(string newFile, string currentFile)
        {
            // A missing file on either side gives null rather than an exception, so callers must
            // check for null before reading IsNewer.
            if (!File.Exists(newFile) || !File.Exists(currentFile))
                return null;
            var newInfo = ReadInfo(newFile);
            // System.Version compares each component as a number, so "1.10" against "1.9" is
            // newer. A plain string comparison would say otherwise. Malformed text such as "x"
            // makes the Version constructor throw.
            newInfo.IsNewer = new Version(newInfo.Version) > new Version(ReadInfo(currentFile).Version);
            return newInfo;
        }

        private static UpdateInfo ReadInfo(string file)
        {
            using (var stream = File.OpenRead(file))
                return (UpdateInfo) new XmlSerializer(typeof(UpdateInfo)).Deserialize(stream);
        }

        /// <summary>
        /// Removes every file and subfolder but keeps the folder at path itself.
        /// </summary>
        public static void EmptyFolder(string path)
        {
            foreach (var file in Directory.GetFiles(path))
                File.Delete(file);
            foreach (var dir in Directory.GetDirectories(path))
                Directory.Delete(dir, true);
        }

        public static void DirectoryCopy(string sourceDirName, string destDirName, bool copySubDirs)
        {
            Directory.CreateDirectory(destDirName);
            foreach (var file in Directory.GetFiles(sourceDirName))
                File.Copy(file, Path.Combine(destDirName, Path.GetFileName(file)), true);
            if (!copySubDirs)
                return;
            foreach (var dir in Directory.GetDirectories(sourceDirName))
                DirectoryCopy(dir, Path.Combine(destDirName, Path.GetFileName(dir)), true);
        }
    }
}
