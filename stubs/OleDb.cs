/*
 * Stand-in for System.Data.OleDb, which throws PlatformNotSupportedException off Windows, and for
 * the SQL Server behind it, which can't be had here. It holds only what the program calls: a
 * command run on an open connection writes its batch to standard output, followed by a line GO.
 */
using System;

namespace System.Data.OleDb
{
    public enum OleDbType
    {
        BigInt, Date, Double, Integer, IUnknown, Numeric, SmallInt, TinyInt, VarChar
    }

    public class OleDbConnection
    {
        public string ConnectionString { get; set; }
        internal bool IsOpen { get; private set; }

        public OleDbConnection(string connectionString)
        {
            ConnectionString = connectionString;
        }

        public void Open()
        {
            IsOpen = true;
        }

        public void Close()
        {
            IsOpen = false;
        }
    }

    public class OleDbCommand
    {
        public string CommandText { get; set; }
        public OleDbConnection Connection { get; set; }

        public OleDbCommand(string cmdText, OleDbConnection connection)
        {
            CommandText = cmdText;
            Connection = connection;
        }

        public void ExecuteNonQuery()
        {
            if (Connection == null || !Connection.IsOpen)
                throw new InvalidOperationException("ExecuteNonQuery requires an open connection.");

            Console.WriteLine(CommandText);
            Console.WriteLine("GO");
        }
    }
}
