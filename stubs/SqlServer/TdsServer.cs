// Part of the stand-in SQL Server: listens on 127.0.0.1 and answers each client's TDS messages,
// running the statements on the SQLite file named by the login's database.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Microsoft.Data.Sqlite;

namespace SqlServer
{
    /// <summary>
    /// Stand-in SQL Server
    /// </summary>
    public class TdsServer
    {
        private readonly string folder;
        private TcpListener listener;

        /// <summary>
        /// Databases are the files FOLDER/NAME.db
        /// </summary>
        public TdsServer(string folder)
        {
            this.folder = folder;
        }

        /// <summary>
        /// The port listened on
        /// </summary>
        public int Port
        {
            get { return ((IPEndPoint)listener.LocalEndpoint).Port; }
        }

        /// <summary>
        /// Listens on 127.0.0.1 at the port (0: any free port) and serves each client on its own thread
        /// </summary>
        public void Start(int port)
        {
            Directory.CreateDirectory(folder);
            // Listens on the loopback address only, unlike SQL Server, which can take clients from
            // other hosts.
            listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Thread accept = new Thread(delegate ()
            {
                while (true)
                {
                    TcpClient client = listener.AcceptTcpClient();
                    Thread session = new Thread(delegate () { new TdsSession(client, folder).Run(); });
                    session.IsBackground = true;
                    session.Start();
                }
            });
            accept.IsBackground = true;
            accept.Start();
        }
    }

    /// <summary>
    /// One client's connection
    /// </summary>
    public class TdsSession
    {
        private const int PacketSize = 4096;
        private readonly TcpClient client;
        private readonly NetworkStream stream;
        private readonly string folder;
        private SqliteConnection connection;
        private SqliteTransaction transaction;
        private long transactionId;

        /// <summary>
        /// Serves the client with databases in the folder
        /// </summary>
        public TdsSession(TcpClient client, string folder)
        {
            this.client = client;
            this.stream = client.GetStream();
            this.folder = folder;
        }

        /// <summary>
        /// Answers messages until the client leaves
        /// </summary>
        public void Run()
        {
            try
            {
                byte type;
                byte[] message;
                while ((message = ReadMessage(out type)) != null)
                {
                    switch (type)
                    {
                        case 0x12:
                            Send(PreLogin());
                            break;
                        case 0x10:
                            Send(Login(message));
                            break;
                        case 0x01:
                            Send(SqlBatch(message));
                            break;
                        case 0x03:
                            Send(Rpc(message));
                            break;
                        case 0x0E:
                            Send(TransactionManager(message));
                            break;
                        case 0x06:
                            TdsTokenWriter writer = new TdsTokenWriter();
                            writer.WriteDone(TdsTokenWriter.Done, TdsTokenWriter.DoneAttention, 0, 0);
                            Send(writer.ToArray());
                            break;
                    }
                }
            }
            catch (IOException)
            {
            }
            finally
            {
                if (connection != null)
                {
                    connection.Dispose();
                }
                client.Close();
            }
        }

        #region 数据包
        /// <summary>
        /// Joins packets up to the one marked last; null when the client has closed
        /// </summary>
        private byte[] ReadMessage(out byte type)
        {
            MemoryStream message = new MemoryStream();
            byte[] header = new byte[8];
            type = 0;
            while (true)
            {
                if (stream.ReadAtLeast(header, 8, false) < 8)
                {
                    return null;
                }
                type = header[0];
                byte[] data = new byte[((header[2] << 8) | header[3]) - 8];
                stream.ReadExactly(data);
                message.Write(data);
                if ((header[1] & 0x01) != 0)
                {
                    return message.ToArray();
                }
            }
        }

        /// <summary>
        /// Sends an answer (type 0x04) in packets of at most PacketSize bytes
        /// </summary>
        private void Send(byte[] answer)
        {
            int offset = 0;
            byte packetId = 1;
            do
            {
                int length = Math.Min(PacketSize - 8, answer.Length - offset);
                bool last = offset + length == answer.Length;
                byte[] packet = new byte[length + 8];
                packet[0] = 0x04;
                packet[1] = (byte)(last ? 0x01 : 0x00);
                packet[2] = (byte)(packet.Length >> 8);
                packet[3] = (byte)packet.Length;
                packet[6] = packetId++;
                Array.Copy(answer, offset, packet, 8, length);
                stream.Write(packet);
                offset += length;
            }
            while (offset < answer.Length);
        }
        #endregion

        #region 登录
        /// <summary>
        /// PRELOGIN: version, no encryption, no instance, no MARS
        /// </summary>
        private byte[] PreLogin()
        {
            // Always answers that encryption is not supported, where SQL Server can negotiate TLS.
            byte[][] options = new byte[][]
            {
                new byte[] { 15, 0, 0, 0, 0, 0 },
                new byte[] { 0x02 },
                new byte[] { 0x00 },
                new byte[0],
                new byte[] { 0x00 }
            };
            MemoryStream answer = new MemoryStream();
            int offset = options.Length * 5 + 1;
            for (int i = 0; i < options.Length; i++)
            {
                answer.Write(new byte[] { (byte)i, (byte)(offset >> 8), (byte)offset, 0, (byte)options[i].Length });
                offset += options[i].Length;
            }
            answer.WriteByte(0xFF);
            foreach (byte[] option in options)
            {
                answer.Write(option);
            }
            return answer.ToArray();
        }

        /// <summary>
        /// LOGIN7: opens the login's database (master when none is named)
        /// </summary>
        private byte[] Login(byte[] message)
        {
            // Only the database name is read from LOGIN7, so user name and password are never
            // checked and every login succeeds, unlike SQL Server. A name with no file gets an
            // empty FOLDER/NAME.db created on Open, where SQL Server fails the login.
            int offset = BitConverter.ToUInt16(message, 68);
            int length = BitConverter.ToUInt16(message, 70);
            string database = length == 0 ? "master" : Encoding.Unicode.GetString(message, offset, length * 2);
            SqliteConnectionStringBuilder builder = new SqliteConnectionStringBuilder();
            builder.DataSource = Path.Combine(folder, database + ".db");
            connection = new SqliteConnection(builder.ToString());
            connection.Open();

            TdsTokenWriter writer = new TdsTokenWriter();
            TdsTokenWriter name = new TdsTokenWriter();
            name.WriteBVarChar(database);
            writer.WriteEnvChange(1, name.ToArray(), new byte[] { 0 });
            byte[] collation = new byte[TdsTokenWriter.Collation.Length + 1];
            collation[0] = (byte)TdsTokenWriter.Collation.Length;
            TdsTokenWriter.Collation.CopyTo(collation, 1);
            writer.WriteEnvChange(7, collation, new byte[] { 0 });
            TdsTokenWriter loginAck = new TdsTokenWriter();
            loginAck.Write((byte)1);
            loginAck.Write(new byte[] { 0x74, 0x00, 0x00, 0x04 });
            loginAck.WriteBVarChar("SqlServer stand-in");
            loginAck.Write(new byte[] { 15, 0, 0, 0 });
            writer.WriteToken(0xAD, loginAck);
            writer.WriteDone(TdsTokenWriter.Done, 0, 0, 0);
            return writer.ToArray();
        }
        #endregion

        #region 请求
        /// <summary>
        /// SQL batch: the text after ALL_HEADERS
        /// </summary>
        private byte[] SqlBatch(byte[] message)
        {
            int offset = BitConverter.ToInt32(message, 0);
            string sql = Encoding.Unicode.GetString(message, offset, message.Length - offset);
            TdsTokenWriter writer = new TdsTokenWriter();
            try
            {
                Execute(writer, sql, new List<SqliteParameter>(), TdsTokenWriter.Done);
            }
            catch (Exception e)
            {
                writer.WriteError(e.Message);
                writer.WriteDone(TdsTokenWriter.Done, TdsTokenWriter.DoneError, 0, 0);
            }
            return writer.ToArray();
        }

        /// <summary>
        /// RPC: sp_executesql (proc id 10) runs its statement with the caller's parameters; SQLite has no stored procedures
        /// </summary>
        private byte[] Rpc(byte[] message)
        {
            TdsTokenWriter writer = new TdsTokenWriter();
            try
            {
                BinaryReader reader = new BinaryReader(new MemoryStream(message), Encoding.Unicode);
                reader.BaseStream.Position = reader.ReadInt32();
                ushort nameLength = reader.ReadUInt16();
                // Only sp_executesql given by proc id runs; any named procedure or other id fails
                // as not found, unlike SQL Server.
                if (nameLength != 0xFFFF)
                {
                    throw new InvalidOperationException("Could not find stored procedure '" + ReadChars(reader, nameLength) + "'.");
                }
                ushort procId = reader.ReadUInt16();
                if (procId != 10)
                {
                    throw new InvalidOperationException("Could not find stored procedure " + procId + ".");
                }
                reader.ReadUInt16();
                List<SqliteParameter> parameters = new List<SqliteParameter>();
                while (reader.BaseStream.Position < message.Length)
                {
                    string name = ReadChars(reader, reader.ReadByte());
                    reader.ReadByte();
                    parameters.Add(new SqliteParameter(name, ReadValue(reader)));
                }
                // The first parameter is the statement text. The second, the declaration list, is
                // dropped rather than parsed as SQL Server does, and the rest are bound by name
                // with the values as read.
                string sql = (string)parameters[0].Value;
                Execute(writer, sql, parameters.GetRange(2, parameters.Count - 2), TdsTokenWriter.DoneInProc);
                writer.Write((byte)0x79);
                writer.Write(0);
                writer.WriteDone(TdsTokenWriter.DoneProc, 0, 0, 0);
            }
            catch (Exception e)
            {
                writer.WriteError(e.Message);
                writer.WriteDone(TdsTokenWriter.DoneProc, TdsTokenWriter.DoneError, 0, 0);
            }
            return writer.ToArray();
        }

        /// <summary>
        /// Transaction manager: 5 begin, 7 commit, 8 rollback, on a SQLite transaction
        /// </summary>
        private byte[] TransactionManager(byte[] message)
        {
            int offset = BitConverter.ToInt32(message, 0);
            ushort request = BitConverter.ToUInt16(message, offset);
            TdsTokenWriter writer = new TdsTokenWriter();
            try
            {
                byte[] none = new byte[] { 0 };
                byte[] descriptor = new byte[9];
                descriptor[0] = 8;
                if (request == 5)
                {
                    transaction = connection.BeginTransaction();
                    BitConverter.GetBytes(++transactionId).CopyTo(descriptor, 1);
                    writer.WriteEnvChange(8, descriptor, none);
                }
                else
                {
                    BitConverter.GetBytes(transactionId).CopyTo(descriptor, 1);
                    if (request == 7)
                    {
                        transaction.Commit();
                    }
                    else
                    {
                        transaction.Rollback();
                    }
                    transaction = null;
                    writer.WriteEnvChange((byte)(request == 7 ? 9 : 10), none, descriptor);
                }
                writer.WriteDone(TdsTokenWriter.Done, 0, 0, 0);
            }
            catch (Exception e)
            {
                writer.WriteError(e.Message);
                writer.WriteDone(TdsTokenWriter.Done, TdsTokenWriter.DoneError, 0, 0);
            }
            return writer.ToArray();
        }
        #endregion

        #region 执行
        /// <summary>
        /// Runs the statements; each result set ends with a DONE counting its rows, the whole with one counting the rows changed
        /// </summary>
        private void Execute(TdsTokenWriter writer, string sql, List<SqliteParameter> parameters, byte doneToken)
        {
            using (SqliteCommand command = connection.CreateCommand())
            {
                // The text runs in SQLite's SQL dialect, not T-SQL.
                command.CommandText = sql;
                command.Transaction = transaction;
                command.Parameters.AddRange(parameters);
                using (SqliteDataReader reader = command.ExecuteReader())
                {
                    do
                    {
                        if (reader.FieldCount > 0)
                        {
                            long rows = WriteResult(writer, reader);
                            writer.WriteDone(doneToken, TdsTokenWriter.DoneMore | TdsTokenWriter.DoneCount, TdsTokenWriter.SelectCommand, rows);
                        }
                    }
                    while (reader.NextResult());
                    ushort more = doneToken == TdsTokenWriter.DoneInProc ? TdsTokenWriter.DoneMore : (ushort)0;
                    if (reader.RecordsAffected < 0)
                    {
                        writer.WriteDone(doneToken, more, 0, 0);
                    }
                    else
                    {
                        writer.WriteDone(doneToken, (ushort)(more | TdsTokenWriter.DoneCount), 0, reader.RecordsAffected);
                    }
                }
            }
        }

        /// <summary>
        /// COLMETADATA and a ROW a row; a column takes the type its values share (bigint, float, varbinary), else nvarchar
        /// </summary>
        private long WriteResult(TdsTokenWriter writer, SqliteDataReader reader)
        {
            List<object[]> rows = new List<object[]>();
            while (reader.Read())
            {
                object[] row = new object[reader.FieldCount];
                reader.GetValues(row);
                rows.Add(row);
            }
            // Column types come from the values rather than from declared types as in SQL Server:
            // a column whose non-null values differ in type, or that holds only nulls, is sent as
            // nvarchar.
            Type[] types = new Type[reader.FieldCount];
            for (int i = 0; i < types.Length; i++)
            {
                foreach (object[] row in rows)
                {
                    if (row[i] != DBNull.Value && types[i] == null)
                    {
                        types[i] = row[i].GetType();
                    }
                    else if (row[i] != DBNull.Value && types[i] != row[i].GetType())
                    {
                        types[i] = typeof(string);
                    }
                }
                if (types[i] == null)
                {
                    types[i] = typeof(string);
                }
            }

            writer.Write((byte)0x81);
            writer.Write((ushort)types.Length);
            for (int i = 0; i < types.Length; i++)
            {
                writer.Write(0);
                writer.Write((ushort)0x0001);
                if (types[i] == typeof(long))
                {
                    writer.Write(new byte[] { 0x26, 8 });
                }
                else if (types[i] == typeof(double))
                {
                    writer.Write(new byte[] { 0x6D, 8 });
                }
                else if (types[i] == typeof(byte[]))
                {
                    writer.Write((byte)0xA5);
                    writer.Write((ushort)8000);
                }
                else
                {
                    writer.Write((byte)0xE7);
                    writer.Write((ushort)8000);
                    writer.Write(TdsTokenWriter.Collation);
                }
                writer.WriteBVarChar(reader.GetName(i));
            }

            foreach (object[] row in rows)
            {
                writer.Write((byte)0xD1);
                for (int i = 0; i < types.Length; i++)
                {
                    bool number = types[i] == typeof(long) || types[i] == typeof(double);
                    if (row[i] == DBNull.Value && number)
                    {
                        writer.Write((byte)0);
                    }
                    else if (row[i] == DBNull.Value)
                    {
                        writer.Write((ushort)0xFFFF);
                    }
                    else if (number)
                    {
                        writer.Write((byte)8);
                        writer.Write(types[i] == typeof(long) ? BitConverter.GetBytes((long)row[i]) : BitConverter.GetBytes((double)row[i]));
                    }
                    else
                    {
                        byte[] bytes = types[i] == typeof(byte[]) ? (byte[])row[i] : Encoding.Unicode.GetBytes(Convert.ToString(row[i], CultureInfo.InvariantCulture));
                        writer.Write((ushort)bytes.Length);
                        writer.Write(bytes);
                    }
                }
            }
            return rows.Count;
        }
        #endregion

        #region 参数
        /// <summary>
        /// UCS-2 characters
        /// </summary>
        private static string ReadChars(BinaryReader reader, int length)
        {
            return Encoding.Unicode.GetString(reader.ReadBytes(length * 2));
        }

        /// <summary>
        /// A parameter's TYPE_INFO and value: INTN, BITN, FLTN, NVARCHAR
        /// </summary>
        private static object ReadValue(BinaryReader reader)
        {
            // Only INTN, BITN, FLTN and NVARCHAR are read; any other type, such as a date or
            // decimal, throws, where SQL Server accepts it.
            byte type = reader.ReadByte();
            if (type == 0xE7)
            {
                reader.ReadUInt16();
                reader.ReadBytes(TdsTokenWriter.Collation.Length);
                ushort size = reader.ReadUInt16();
                return size == 0xFFFF ? DBNull.Value : ReadChars(reader, size / 2);
            }
            reader.ReadByte();
            byte length = reader.ReadByte();
            if (length == 0)
            {
                return DBNull.Value;
            }
            switch (type)
            {
                case 0x26:
                    return length == 8 ? reader.ReadInt64() : length == 4 ? reader.ReadInt32() : length == 2 ? reader.ReadInt16() : reader.ReadByte();
                case 0x68:
                    return reader.ReadByte() != 0;
                case 0x6D:
                    return length == 8 ? reader.ReadDouble() : reader.ReadSingle();
                default:
                    throw new NotSupportedException("Parameter type 0x" + type.ToString("X2") + " is not supported.");
            }
        }
        #endregion
    }
}
