/*
 * Opens the SQLite membership database at a fixed path and hands the open connection to the
 * caller. CreateConnection creates the file if it is absent, opens it, then runs
 * CreateMembersTable on that same connection so the members table exists before any query. If
 * opening fails, the error is logged and null is returned, so callers must check for null and
 * dispose the connection they receive.
 */
using System;
using System.Web;
using System.Data.SQLite;
using System.Data.SqlClient;
using System.IO;
using System.Xml.XPath;
using Newtonsoft.Json;

namespace gallenex
{
    public static class MembershipDatabase
    {
        public static SQLiteConnection CreateConnection()
        {
            SQLiteConnection conn;
            // The path is fixed under the machine-wide application data folder; the GALLENEX folder
            // must already exist or CreateFile fails.
            String dbfilename = System.Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\GALLENEX\membership.db";

            conn = new SQLiteConnection("Data Source=" + dbfilename + "; Version = 3; New = True");
            if (!(File.Exists(dbfilename)))
            {
                SQLiteConnection.CreateFile(dbfilename);
            }

            try
            {
                conn.Open();			// Open the database
                CreateMembersTable(conn);
                return conn;
            }
            catch (Exception ex)
            {
                Logger.AppendLog("ERROR (CreateConnection): " + ex.Message);
                // Disposing here releases the file handle, since the caller gets null and has
                // nothing to clean up.
                conn.Dispose();
                return null;
            }
        }
        private static void CreateMembersTable(SQLiteConnection conn)
        {
            try			// Create members table if it does not exist
            {
                // Because id is declared INTEGER PRIMARY KEY, it aliases SQLite's rowid, so
                // inserts that omit it get an id assigned automatically.
                string zSql = "CREATE TABLE IF NOT EXISTS members(" +
                                            "id INTEGER PRIMARY KEY, " +
                                            "email TEXT, " +
                                            "name TEXT, " +
                                            "created TEXT, " +
                                            "updated TEXT)";

                using SQLiteCommand command = conn.CreateCommand();
                command.CommandText = zSql;
                command.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                Logger.AppendLog("!! ERROR (MembershipDatabase.CreateMembersTable): " + ex.Message);
                // Errors here are only logged, so CreateConnection still returns an open
                // connection even when the members table could not be created.
                return;
            }

        }
    }
}
