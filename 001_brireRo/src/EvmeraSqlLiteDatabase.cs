using System;
using System.IO;
using System.Data.SQLite;

namespace brireRo
{
    /// <summary>
    /// Connection string targets rvcbz.db under AppData\Evmera\Club. This class never creates
    /// that folder.
    /// </summary>
    public class EvmeraSqlLiteDataBase
    {
        string dbConnection = "";
        string popuDBconnection = "";

        public EvmeraSqlLiteDataBase()
        {
            try
            {
                //Edit - Opendatabse for selecting box than in History
                string appdataPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                string PopUpdbPath = appdataPath + "\\Evmera\\Club\\";
                string popUpPath = Path.Combine(PopUpdbPath, "rvcbz.db");
                // Create the connection string
                dbConnection = "Data Source=" + popUpPath;

            } catch (Exception)
            {
            }

        }

        /// <summary>
        /// Runs the SQL text as given and returns the first column of the first row as a string. No
        /// row, a DBNull value and any exception all return "", so callers cannot tell them apart.
        /// </summary>
        public string ExecuteScalar(string sql)
        {
            try
            {
                SQLiteConnection cnn = new SQLiteConnection(dbConnection);

                // Open a new database connection

                cnn.Open();
                // Create a command object
                SQLiteCommand cmd = new SQLiteCommand(cnn);
                // Set the inner command text
                cmd.CommandText = sql;
                // Perform the query
                object result = cmd.ExecuteScalar();

                // Close the database connection
                cnn.Close();

                // If there is a result, return that serialised as a string, if not then return an empty string
                if (result != null)
                {
                    return result.ToString();
                }
            } catch(Exception)
            {
            }
            return "";

        }

    }
}
