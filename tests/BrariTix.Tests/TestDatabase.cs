/*
 * Each instance builds a throwaway SQLite database in its own temp folder, points the static
 * DataBaseConnection.Settings at it, and runs Schema.sql and, when asked, Seed.sql. Dispose clears
 * the settings and deletes the folder. Because the settings are static, the instance created last
 * decides which database every data access call uses.
 */
using System;
using System.Configuration;
using System.IO;
using DRMIS_CommonDataBaseAccessUltilites.ThroughADODotNet;

namespace BrariTix.Tests
{
    /// <summary>
    /// A SQLite database made from the shipped schema (and, when asked, the seed) in a temporary
    /// folder; the DRMIS data access points at it for the test's lifetime.
    /// </summary>
    public class TestDatabase : IDisposable
    {
        /// <summary>
        /// A new GUID per instance keeps each test's files in a separate folder.
        /// </summary>
        public readonly string Folder = Path.Combine(Path.GetTempPath(), "braritix-" + Guid.NewGuid().ToString("N"));

        public TestDatabase(bool seed = false)
        {
            Directory.CreateDirectory(Folder);
            DataBaseConnection.Settings = new ConnectionStringSettings("test",
                "Data Source=" + Path.Combine(Folder, "test.db") + ";Version=3;", "Mono.Data.Sqlite");
            Run("Schema.sql");
            if (seed) Run("Seed.sql");
        }

        private static void Run(string file)
        {
            string text = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Database", file));
            // Splits the script on semicolons. It skips chunks that are blank or hold only comment
            // lines, such as any text after the last semicolon.
            foreach (string statement in text.Split(';'))
                if (statement.Replace("\n", " ").Trim().Length > 0 && !IsComment(statement))
                    DataBaseConnection.Execute(statement);
        }

        /// <summary>
        /// Returns true when every non-blank line starts with --. A chunk that mixes comment lines
        /// with SQL returns false and is executed whole.
        /// </summary>
        private static bool IsComment(string statement)
        {
            foreach (string line in statement.Split('\n'))
                if (line.Trim() != "" && !line.Trim().StartsWith("--")) return false;
            return true;
        }

        public void Dispose()
        {
            DataBaseConnection.Settings = null;
            // IOException, which includes a missing directory, is swallowed so cleanup never fails
            // a test.
            try { Directory.Delete(Folder, true); } catch (IOException) { }
        }
    }
}
