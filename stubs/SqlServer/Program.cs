// Stand-in for SQL Server for the tests and the example: a TDS listener that hands batches to
// PostgreSQL. This file is the listener: pre-login, login, SQL batches, sp_executesql calls,
// transaction requests and attention, answered in the TDS 7.4 token format that
// System.Data.SqlClient reads.
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Numerics;
using System.Text;
using System.Threading;
using Npgsql;

namespace SqlServerStandIn
{
    /// <summary>
    /// Takes TDS connections on a port and gives each its own Session on a background thread. The
    /// session reads one request message at a time, answers pre-login and login, and opens one
    /// PostgreSQL connection of its own. SQL batches and sp_executesql calls go through
    /// TSql.Translate to that connection, and the results come back as TDS tokens.
    /// Transaction-manager requests become BEGIN, COMMIT and ROLLBACK on the same connection.
    /// Unlike SQL Server, it checks no credentials, offers no encryption, and answers any stored
    /// procedure other than sp_executesql, and any other request type, with an error.
    /// </summary>
    static class Program
    {
        static int Main(string[] args)
        {
            string port = Environment.GetEnvironmentVariable("SQLSTANDIN_PORT");
            string pg = Environment.GetEnvironmentVariable("SQLSTANDIN_PG");
            bool usage = false;
            for (int i = 0; i < args.Length; i += 2)
            {
                if (args[i] == "--port" && i + 1 < args.Length)
                    port = args[i + 1];
                else if (args[i] == "--pg" && i + 1 < args.Length)
                    pg = args[i + 1];
                else
                    usage = true;
            }
            if (usage || string.IsNullOrEmpty(port) || string.IsNullOrEmpty(pg))
            {
                Console.Error.WriteLine("usage: SqlServerStandIn --port N --pg \"<npgsql connection string>\" (or SQLSTANDIN_PORT, SQLSTANDIN_PG)");
                return 2;
            }

            // One PostgreSQL connection per client connection, closed with it.
            NpgsqlConnectionStringBuilder builder = new NpgsqlConnectionStringBuilder(pg);
            builder.Pooling = false;
            string pgConnectionString = builder.ConnectionString;

            // The listener binds only the loopback address, so unlike SQL Server it cannot be
            // reached from another machine.
            TcpListener listener = new TcpListener(IPAddress.Loopback, int.Parse(port, CultureInfo.InvariantCulture));
            listener.Start();
            Console.WriteLine("listening on 127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port);
            while (true)
            {
                TcpClient client = listener.AcceptTcpClient();
                Session session = new Session(client, pgConnectionString);
                Thread thread = new Thread(session.Run);
                thread.IsBackground = true;
                thread.Start();
            }
        }
    }

    enum ColumnType { SmallInt, Int, BigInt, Decimal, Real, Float, Text, DateTime, Bit }

    sealed class Column
    {
        public string Name;
        public ColumnType Type;
        public byte Scale;
    }

    sealed class Session
    {
        // Packet types
        const byte SqlBatch = 0x01;
        const byte Rpc = 0x03;
        const byte Attention = 0x06;
        const byte Login7 = 0x10;
        const byte TransactionManager = 0x0E;
        const byte PreLogin = 0x12;
        const byte TabularResult = 0x04;

        // DONE status bits and CurCmd values
        const ushort DoneFinal = 0x00;
        const ushort DoneMore = 0x01;
        const ushort DoneError = 0x02;
        const ushort DoneCount = 0x10;
        const ushort DoneAttention = 0x20;
        const ushort CmdSelect = 0xC1;
        const ushort CmdOther = 0xC3;

        const string SavePoint = "sqlstandin_batch";

        // SQL_Latin1_General_CP1_CI_AS
        static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };
        static readonly DateTime DateTimeEpoch = new DateTime(1900, 1, 1);

        readonly TcpClient client;
        readonly NetworkStream stream;
        readonly string pgConnectionString;
        NpgsqlConnection pg;
        int packetSize = 4096;
        byte packetId;
        bool inTransaction;
        long transactionId;
        bool fmtOnly;
        // The values of the sp_executesql call being run, by their @names; null for a batch.
        List<KeyValuePair<string, object>> parameters;

        public Session(TcpClient client, string pgConnectionString)
        {
            this.client = client;
            this.stream = client.GetStream();
            this.pgConnectionString = pgConnectionString;
        }

        public void Run()
        {
            try
            {
                while (true)
                {
                    byte type;
                    byte[] message = ReadMessage(out type);
                    if (message == null)
                        break;
                    if (type == PreLogin)
                        AnswerPreLogin();
                    else if (type == Login7)
                    {
                        if (!Login(message))
                            break;
                    }
                    else if (type == SqlBatch)
                    {
                        int headers = (int)BitConverter.ToUInt32(message, 0);
                        RunBatch(Encoding.Unicode.GetString(message, headers, message.Length - headers));
                    }
                    else if (type == Rpc)
                        RunRpc(message);
                    else if (type == TransactionManager)
                        RunTransactionRequest(message);
                    else if (type == Attention)
                    {
                        TokenWriter w = new TokenWriter();
                        w.Done(DoneAttention, 0, 0);
                        Send(w);
                    }
                    else
                    {
                        TokenWriter w = new TokenWriter();
                        // Other request types, such as bulk load, get error 50000 here, where SQL
                        // Server would carry them out.
                        w.Error(50000, "The SQL Server stand-in does not support TDS request type " + type + ".");
                        w.Done(DoneError, 0, 0);
                        Send(w);
                    }
                }
            }
            catch (IOException)
            {
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("connection ended: " + e.Message);
            }
            finally
            {
                if (pg != null)
                    pg.Dispose();
                client.Dispose();
            }
        }

        // One request, put together from its packets; null when the client has gone.
        byte[] ReadMessage(out byte type)
        {
            MemoryStream message = new MemoryStream();
            byte[] header = new byte[8];
            type = 0;
            while (true)
            {
                if (stream.ReadAtLeast(header, 8, false) < 8)
                    return null;
                type = header[0];
                int length = (header[2] << 8) | header[3];
                byte[] body = new byte[length - 8];
                stream.ReadExactly(body, 0, body.Length);
                message.Write(body, 0, body.Length);
                if ((header[1] & 0x01) != 0)
                    return message.ToArray();
            }
        }

        void Send(TokenWriter w)
        {
            byte[] data = w.ToArray();
            int offset = 0;
            do
            {
                int length = Math.Min(packetSize - 8, data.Length - offset);
                bool last = offset + length == data.Length;
                byte[] packet = new byte[length + 8];
                packet[0] = TabularResult;
                packet[1] = (byte)(last ? 0x01 : 0x00);
                packet[2] = (byte)((length + 8) >> 8);
                packet[3] = (byte)(length + 8);
                packet[4] = 0;
                packet[5] = 0x33;
                packet[6] = ++packetId;
                Buffer.BlockCopy(data, offset, packet, 8, length);
                stream.Write(packet, 0, packet.Length);
                offset += length;
            } while (offset < data.Length);
        }

        // VERSION, ENCRYPTION = ENCRYPT_NOT_SUP (the client then goes on without TLS), INSTOPT,
        // THREADID, MARS = off.
        void AnswerPreLogin()
        {
            TokenWriter w = new TokenWriter();
            byte[][] options =
            {
                new byte[] { 16, 0, 0x07, 0xD0, 0, 0 },
                new byte[] { 0x02 },
                new byte[] { 0x00 },
                new byte[0],
                new byte[] { 0x00 },
            };
            int offset = options.Length * 5 + 1;
            for (int i = 0; i < options.Length; i++)
            {
                w.Byte((byte)i);
                w.Byte((byte)(offset >> 8));
                w.Byte((byte)offset);
                w.Byte((byte)(options[i].Length >> 8));
                w.Byte((byte)options[i].Length);
                offset += options[i].Length;
            }
            w.Byte(0xFF);
            foreach (byte[] option in options)
                w.Bytes(option);
            Send(w);
        }

        // Any user and password are accepted; the database name is only echoed back.
        bool Login(byte[] m)
        {
            int requested = BitConverter.ToInt32(m, 8);
            int ib = BitConverter.ToUInt16(m, 68);
            int cch = BitConverter.ToUInt16(m, 70);
            // An empty database name is reported as master, where SQL Server would switch to the
            // login's default database.
            string database = cch > 0 ? Encoding.Unicode.GetString(m, ib, cch * 2) : "master";

            TokenWriter w = new TokenWriter();
            try
            {
                pg = new NpgsqlConnection(pgConnectionString);
                pg.Open();
            }
            catch (Exception e)
            {
                w.Error(18456, "Login failed: the SQL Server stand-in could not reach PostgreSQL: " + e.Message);
                w.Done(DoneError, 0, 0);
                Send(w);
                return false;
            }

            int size = requested >= 512 && requested <= 32767 ? requested : 4096;
            w.EnvChange(1, TokenWriter.BVarChar(database), TokenWriter.BVarChar("master"));
            w.EnvChange(7, TokenWriter.BVarByte(Collation), TokenWriter.BVarByte(new byte[0]));

            byte[] program = TokenWriter.BVarChar("Microsoft SQL Server");
            w.Byte(0xAD);
            w.UShort((ushort)(1 + 4 + program.Length + 4));
            w.Byte(1);
            w.Bytes(new byte[] { 0x74, 0x00, 0x00, 0x04 });
            w.Bytes(program);
            w.Bytes(new byte[] { 16, 0, 0x07, 0xD0 });

            w.EnvChange(4, TokenWriter.BVarChar(size.ToString(CultureInfo.InvariantCulture)), TokenWriter.BVarChar(packetSize.ToString(CultureInfo.InvariantCulture)));
            w.Done(DoneFinal, 0, 0);
            Send(w);
            packetSize = size;
            return true;
        }

        // Packet type 14: begin, commit and rollback of the connection's transaction.
        void RunTransactionRequest(byte[] m)
        {
            int pos = (int)BitConverter.ToUInt32(m, 0);
            int request = BitConverter.ToUInt16(m, pos);
            TokenWriter w = new TokenWriter();
            byte[] descriptor = BitConverter.GetBytes(transactionId);
            try
            {
                if (request == 5)
                {
                    if (inTransaction)
                        throw new TdsException(8509, "A transaction is already open on this connection.");
                    Execute("BEGIN");
                    inTransaction = true;
                    transactionId++;
                    w.EnvChange(8, TokenWriter.BVarByte(BitConverter.GetBytes(transactionId)), TokenWriter.BVarByte(new byte[0]));
                }
                else if (request == 7 || request == 8)
                {
                    if (!inTransaction)
                        throw new TdsException(3902, "The COMMIT TRANSACTION or ROLLBACK TRANSACTION request has no corresponding BEGIN TRANSACTION.");
                    inTransaction = false;
                    Execute(request == 7 ? "COMMIT" : "ROLLBACK");
                    w.EnvChange((byte)(request == 7 ? 9 : 10), TokenWriter.BVarByte(new byte[0]), TokenWriter.BVarByte(descriptor));
                }
                else
                    throw new TdsException(50000, "The SQL Server stand-in does not support transaction request " + request + ".");
                w.Done(DoneFinal, 0, 0);
            }
            catch (Exception e)
            {
                w.Error(e is TdsException ? ((TdsException)e).Number : 50000, ErrorText(e));
                w.Done(DoneError, 0, 0);
            }
            Send(w);
        }

        // The text of a batch (packet type 1: ALL_HEADERS, then the text) or of an sp_executesql call.
        // Inside a transaction it runs under a savepoint, so that a failed statement leaves the
        // transaction usable, as SQL Server does.
        void RunBatch(string text)
        {
            TokenWriter w = new TokenWriter();
            // On a failure the whole batch is rolled back to the savepoint, so statements that
            // already succeeded earlier in the batch are undone too, and the statements after the
            // failing one never run. SQL Server, with XACT_ABORT off, keeps the work of the
            // statements that succeeded.
            bool savepoint = inTransaction;
            fmtOnly = false;
            try
            {
                if (savepoint)
                    Execute("SAVEPOINT " + SavePoint);
                Run(TSql.Translate(text), w);
                if (savepoint)
                    Execute("RELEASE SAVEPOINT " + SavePoint);
                w.Done(DoneFinal, 0, 0);
            }
            catch (Exception e)
            {
                if (savepoint)
                    Execute("ROLLBACK TO SAVEPOINT " + SavePoint + "; RELEASE SAVEPOINT " + SavePoint);
                w.Error(50000, ErrorText(e));
                w.Done(DoneError, 0, 0);
            }
            fmtOnly = false;
            Send(w);
        }

        // Packet type 3: SqlClient sends a command with parameters as a call of sp_executesql (by
        // its id, 10, or by name): ALL_HEADERS, the procedure, option flags, then the parameters,
        // each a name, status flags, its TYPE_INFO and its value. The first is the statement, the
        // second the declaration of the others, which are the values. The statement runs as a
        // batch, with the values bound to its @names.
        void RunRpc(byte[] m)
        {
            int pos = (int)BitConverter.ToUInt32(m, 0);
            int nameLength = BitConverter.ToUInt16(m, pos);
            pos += 2;
            string procedure = nameLength == 0xFFFF ? (BitConverter.ToUInt16(m, pos) == 10 ? "sp_executesql" : "") : Encoding.Unicode.GetString(m, pos, nameLength * 2);
            pos += (nameLength == 0xFFFF ? 2 : nameLength * 2) + 2;
            string text = null;
            List<KeyValuePair<string, object>> values = new List<KeyValuePair<string, object>>();
            try
            {
                if (!string.Equals(procedure, "sp_executesql", StringComparison.OrdinalIgnoreCase))
                    throw new TdsException(2812, "The SQL Server stand-in runs no stored procedure but sp_executesql.");
                for (int index = 0; pos < m.Length; index++)
                {
                    string name = Encoding.Unicode.GetString(m, pos + 1, m[pos] * 2);
                    pos += 1 + m[pos] * 2 + 1;
                    object value = ReadValue(m, ref pos);
                    if (index == 0)
                        text = (string)value;
                    else if (index > 1)
                        values.Add(new KeyValuePair<string, object>(name, value));
                }
            }
            catch (Exception e)
            {
                TokenWriter w = new TokenWriter();
                w.Error(e is TdsException ? ((TdsException)e).Number : 50000, ErrorText(e));
                w.Done(DoneError, 0, 0);
                Send(w);
                return;
            }
            parameters = values;
            try
            {
                RunBatch(text);
            }
            finally
            {
                parameters = null;
            }
        }

        // A parameter value of the types the library's statements use: int (INTN) and nvarchar, the
        // latter as nvarchar(max) (PLP chunks) too, and ntext, which SqlClient sends a statement of
        // over 4000 characters as. NULL is null.
        static object ReadValue(byte[] m, ref int pos)
        {
            byte type = m[pos++];
            if (type == 0x26)
            {
                int length = m[pos + 1];
                pos += 2 + length;
                switch (length)
                {
                    case 0: return null;
                    case 1: return (int)m[pos - 1];
                    case 2: return (int)BitConverter.ToInt16(m, pos - 2);
                    case 4: return BitConverter.ToInt32(m, pos - 4);
                    default: return BitConverter.ToInt64(m, pos - 8);
                }
            }
            if (type == 0x63)
            {
                int length = BitConverter.ToInt32(m, pos + 4 + Collation.Length);
                pos += 8 + Collation.Length + Math.Max(length, 0);
                return length < 0 ? null : Encoding.Unicode.GetString(m, pos - length, length);
            }
            if (type != 0xE7)
                throw new TdsException(50000, "The SQL Server stand-in does not support parameters of TDS type 0x" + type.ToString("X2") + ".");
            bool plp = BitConverter.ToUInt16(m, pos) == 0xFFFF;
            pos += 2 + Collation.Length;
            if (!plp)
            {
                int length = BitConverter.ToUInt16(m, pos);
                pos += 2;
                if (length == 0xFFFF)
                    return null;
                pos += length;
                return Encoding.Unicode.GetString(m, pos - length, length);
            }
            ulong total = BitConverter.ToUInt64(m, pos);
            pos += 8;
            if (total == ulong.MaxValue)
                return null;
            MemoryStream text = new MemoryStream();
            for (int chunk = BitConverter.ToInt32(m, pos); chunk != 0; chunk = BitConverter.ToInt32(m, pos))
            {
                text.Write(m, pos + 4, chunk);
                pos += 4 + chunk;
            }
            pos += 4;
            return Encoding.Unicode.GetString(text.ToArray());
        }

        void Run(List<Statement> statements, TokenWriter w)
        {
            foreach (Statement statement in statements)
            {
                if (statement is SetStatement)
                {
                    // SET FMTONLY ON (SqlDataAdapter.FillSchema): describe, don't execute. Other SET
                    // options are answered without going to PostgreSQL.
                    SetStatement set = (SetStatement)statement;
                    if (set.Option == "FMTONLY")
                        fmtOnly = set.On;
                }
                else if (statement is IfStatement)
                {
                    IfStatement ifStatement = (IfStatement)statement;
                    if (fmtOnly)
                        continue;
                    using (NpgsqlCommand command = Command("SELECT " + ifStatement.Condition))
                    {
                        command.CommandTimeout = 0;
                        bool condition = (bool)command.ExecuteScalar();
                        Run(condition ? ifStatement.Then : ifStatement.Else, w);
                    }
                }
                else
                {
                    SqlStatement sql = (SqlStatement)statement;
                    RunSql(sql.Branches == null ? sql.Sql : sql.Typed(sql.Branches.ConvertAll(Describe)), w);
                }
            }
        }

        // The column types of a statement, without running it.
        Type[] Describe(string sql)
        {
            using (NpgsqlCommand command = Command(sql))
            using (NpgsqlDataReader reader = command.ExecuteReader(CommandBehavior.SchemaOnly))
            {
                Type[] types = new Type[reader.FieldCount];
                for (int i = 0; i < types.Length; i++)
                    types[i] = reader.GetFieldType(i);
                return types;
            }
        }

        void RunSql(string sql, TokenWriter w)
        {
            using (NpgsqlCommand command = Command(sql))
            {
                command.CommandTimeout = 0;
                using (NpgsqlDataReader reader = command.ExecuteReader(fmtOnly ? CommandBehavior.SchemaOnly : CommandBehavior.Default))
                {
                    if (reader.FieldCount == 0)
                    {
                        reader.Close();
                        if (reader.RecordsAffected >= 0)
                            w.Done(DoneMore | DoneCount, CmdOther, reader.RecordsAffected);
                        else
                            w.Done(DoneMore, 0, 0);
                        return;
                    }

                    Column[] columns = new Column[reader.FieldCount];
                    for (int i = 0; i < columns.Length; i++)
                        columns[i] = new Column { Name = ColumnName(reader.GetName(i)), Type = TypeOf(reader.GetFieldType(i)) };
                    List<object[]> rows = new List<object[]>();
                    while (reader.Read())
                    {
                        object[] row = new object[columns.Length];
                        for (int i = 0; i < columns.Length; i++)
                        {
                            row[i] = reader.IsDBNull(i) ? null : reader.GetValue(i);
                            // PostgreSQL date values become datetime values at midnight, so a date
                            // column reaches the client as datetime rather than as SQL Server's
                            // own date type.
                            if (row[i] is DateOnly)
                                row[i] = ((DateOnly)row[i]).ToDateTime(TimeOnly.MinValue);
                            if (row[i] is decimal)
                                columns[i].Scale = Math.Max(columns[i].Scale, Math.Min((byte)28, ((decimal)row[i]).Scale));
                        }
                        rows.Add(row);
                    }

                    w.ColumnMetadata(columns);
                    foreach (object[] row in rows)
                        w.Row(columns, row);
                    if (fmtOnly)
                        w.Done(DoneMore, CmdSelect, 0);
                    else
                        w.Done(DoneMore | DoneCount, CmdSelect, rows.Count);
                }
            }
        }

        // A command for a statement, with the values of the sp_executesql call being run as Npgsql
        // parameters: Npgsql binds the @names in the text (outside string literals) to them and
        // leaves out the values that the text does not name. A NULL goes without a type, which
        // PostgreSQL then takes from where it stands.
        NpgsqlCommand Command(string sql)
        {
            NpgsqlCommand command = new NpgsqlCommand(sql, pg);
            if (parameters != null)
            {
                foreach (KeyValuePair<string, object> p in parameters)
                    command.Parameters.Add(new NpgsqlParameter(p.Key, p.Value ?? DBNull.Value));
            }
            return command;
        }

        void Execute(string sql)
        {
            using (NpgsqlCommand command = new NpgsqlCommand(sql, pg))
                command.ExecuteNonQuery();
        }

        // PostgreSQL folds unquoted names to lower case; the library reads them in upper case.
        static string ColumnName(string name)
        {
            if (name == "?column?")
                return "";
            return name == name.ToLowerInvariant() ? name.ToUpperInvariant() : name;
        }

        static ColumnType TypeOf(Type type)
        {
            if (type == typeof(short))
                return ColumnType.SmallInt;
            if (type == typeof(int))
                return ColumnType.Int;
            if (type == typeof(long))
                return ColumnType.BigInt;
            if (type == typeof(decimal))
                return ColumnType.Decimal;
            if (type == typeof(float))
                return ColumnType.Real;
            if (type == typeof(double))
                return ColumnType.Float;
            if (type == typeof(DateTime) || type == typeof(DateOnly))
                return ColumnType.DateTime;
            if (type == typeof(bool))
                return ColumnType.Bit;
            return ColumnType.Text;
        }

        static string ErrorText(Exception e)
        {
            PostgresException pe = e as PostgresException;
            return pe != null ? pe.MessageText : e.Message;
        }

        sealed class TdsException : Exception
        {
            public readonly int Number;
            public TdsException(int number, string message) : base(message) { Number = number; }
        }

        // The response being built: TDS tokens, little-endian unless noted.
        sealed class TokenWriter
        {
            readonly MemoryStream buffer = new MemoryStream();

            public byte[] ToArray() { return buffer.ToArray(); }
            public void Byte(byte b) { buffer.WriteByte(b); }
            public void Bytes(byte[] b) { buffer.Write(b, 0, b.Length); }
            public void UShort(ushort v) { Bytes(BitConverter.GetBytes(v)); }
            public void Int(int v) { Bytes(BitConverter.GetBytes(v)); }
            public void ULong(ulong v) { Bytes(BitConverter.GetBytes(v)); }

            public static byte[] BVarChar(string s)
            {
                if (s.Length > 255)
                    s = s.Substring(0, 255);
                byte[] text = Encoding.Unicode.GetBytes(s);
                byte[] result = new byte[text.Length + 1];
                result[0] = (byte)s.Length;
                Buffer.BlockCopy(text, 0, result, 1, text.Length);
                return result;
            }

            public static byte[] BVarByte(byte[] b)
            {
                byte[] result = new byte[b.Length + 1];
                result[0] = (byte)b.Length;
                Buffer.BlockCopy(b, 0, result, 1, b.Length);
                return result;
            }

            public void EnvChange(byte type, byte[] newValue, byte[] oldValue)
            {
                Byte(0xE3);
                UShort((ushort)(1 + newValue.Length + oldValue.Length));
                Byte(type);
                Bytes(newValue);
                Bytes(oldValue);
            }

            public void Done(ushort status, ushort command, long count)
            {
                Byte(0xFD);
                UShort(status);
                UShort(command);
                ULong((ulong)count);
            }

            // Class 16, so that SqlClient throws a SqlException with this message.
            public void Error(int number, string message)
            {
                if (message.Length > 4000)
                    message = message.Substring(0, 4000);
                byte[] text = Encoding.Unicode.GetBytes(message);
                byte[] server = BVarChar("SqlServerStandIn");
                byte[] procedure = BVarChar("");
                Byte(0xAA);
                UShort((ushort)(4 + 1 + 1 + 2 + text.Length + server.Length + procedure.Length + 4));
                Int(number);
                Byte(1);
                Byte(16);
                UShort((ushort)message.Length);
                Bytes(text);
                Bytes(server);
                Bytes(procedure);
                Int(1);
            }

            // Every column is nullable and updatable ("unknown"), so FillSchema builds writable
            // DataColumns that take NULLs.
            public void ColumnMetadata(Column[] columns)
            {
                Byte(0x81);
                UShort((ushort)columns.Length);
                foreach (Column c in columns)
                {
                    Int(0);
                    UShort(0x0009);
                    switch (c.Type)
                    {
                        case ColumnType.SmallInt: Byte(0x26); Byte(2); break;
                        case ColumnType.Int: Byte(0x26); Byte(4); break;
                        case ColumnType.BigInt: Byte(0x26); Byte(8); break;
                        // Every decimal column is declared with precision 38. Its scale is the
                        // largest scale among the values actually read, capped at 28, so an empty
                        // result gives scale 0. SQL Server instead reports the precision and scale
                        // the column was declared with.
                        case ColumnType.Decimal: Byte(0x6A); Byte(17); Byte(38); Byte(c.Scale); break;
                        case ColumnType.Real: Byte(0x6D); Byte(4); break;
                        case ColumnType.Float: Byte(0x6D); Byte(8); break;
                        case ColumnType.DateTime: Byte(0x6F); Byte(8); break;
                        case ColumnType.Bit: Byte(0x68); Byte(1); break;
                        // Every other type, including character columns of any declared length,
                        // goes out as nvarchar(max), where SQL Server reports the column's own
                        // type and length.
                        default: Byte(0xE7); UShort(0xFFFF); Bytes(Collation); break; // nvarchar(max)
                    }
                    Bytes(BVarChar(c.Name));
                }
            }

            public void Row(Column[] columns, object[] row)
            {
                Byte(0xD1);
                for (int i = 0; i < columns.Length; i++)
                {
                    object v = row[i];
                    ColumnType type = columns[i].Type;
                    if (type == ColumnType.Text)
                    {
                        // PLP: total length, one chunk, terminator; all ones for NULL.
                        if (v == null)
                        {
                            ULong(ulong.MaxValue);
                            continue;
                        }
                        string s = v as string ?? Convert.ToString(v, CultureInfo.InvariantCulture);
                        byte[] text = Encoding.Unicode.GetBytes(s);
                        ULong((ulong)text.Length);
                        if (text.Length > 0)
                        {
                            Int(text.Length);
                            Bytes(text);
                        }
                        Int(0);
                        continue;
                    }
                    if (v == null)
                    {
                        Byte(0);
                        continue;
                    }
                    switch (type)
                    {
                        case ColumnType.SmallInt: Byte(2); Bytes(BitConverter.GetBytes((short)v)); break;
                        case ColumnType.Int: Byte(4); Int((int)v); break;
                        case ColumnType.BigInt: Byte(8); Bytes(BitConverter.GetBytes((long)v)); break;
                        case ColumnType.Real: Byte(4); Bytes(BitConverter.GetBytes((float)v)); break;
                        case ColumnType.Float: Byte(8); Bytes(BitConverter.GetBytes((double)v)); break;
                        case ColumnType.Bit: Byte(1); Byte((byte)((bool)v ? 1 : 0)); break;
                        case ColumnType.DateTime: DateTimeValue((DateTime)v); break;
                        case ColumnType.Decimal: DecimalValue((decimal)v, columns[i].Scale); break;
                    }
                }
            }

            // Days since 1900-01-01, then 1/300 seconds since midnight.
            void DateTimeValue(DateTime v)
            {
                if (v.Kind == DateTimeKind.Utc)
                    v = v.ToLocalTime();
                int days = (v.Date - DateTimeEpoch).Days;
                long ticks = (long)Math.Round(v.TimeOfDay.Ticks * 300.0 / TimeSpan.TicksPerSecond);
                if (ticks >= 24L * 3600 * 300)
                {
                    days++;
                    ticks = 0;
                }
                Byte(8);
                Int(days);
                Int((int)ticks);
            }

            // Sign byte (1 = positive), then the value times 10^scale as a 16-byte integer.
            void DecimalValue(decimal v, byte scale)
            {
                int[] bits = decimal.GetBits(v);
                BigInteger magnitude = ((BigInteger)(uint)bits[2] << 64) | ((BigInteger)(uint)bits[1] << 32) | (uint)bits[0];
                int valueScale = (bits[3] >> 16) & 0xFF;
                if (scale >= valueScale)
                    magnitude *= BigInteger.Pow(10, scale - valueScale);
                else
                    magnitude /= BigInteger.Pow(10, valueScale - scale);
                byte[] digits = new byte[16];
                byte[] raw = magnitude.ToByteArray(true, false);
                Buffer.BlockCopy(raw, 0, digits, 0, Math.Min(16, raw.Length));
                Byte(17);
                Byte((byte)(bits[3] < 0 ? 0 : 1));
                Bytes(digits);
            }
        }
    }
}
