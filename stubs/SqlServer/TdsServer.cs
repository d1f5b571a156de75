// SQL Server stand-in: a loopback TDS server answering System.Data.SqlClient from in-memory SQLite.
using System.Net;
using System.Net.Sockets;
using System.Text;
using Microsoft.Data.Sqlite;

namespace SqlServerStub
{
    public static class TdsServer
    {
        private static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };

        // Usage: [port [sql files...]]
        public static void Main(string[] args)
        {
            Console.WriteLine($"Listening on 127.0.0.1:{Start(args.Length > 0 ? int.Parse(args[0]) : 1433, args.Skip(1).ToArray())}");
            Thread.Sleep(Timeout.Infinite);
        }

        // Returns the port (0 takes a free one).
        public static int Start(int port, params string[] sqlFiles)
        {
            var db = new SqliteConnection("Data Source=:memory:");
            db.Open();
            foreach (var file in sqlFiles)
            {
                using var command = db.CreateCommand();
                command.CommandText = File.ReadAllText(file);
                command.ExecuteNonQuery();
            }
            var listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Task.Run(async () =>
            {
                while (true)
                {
                    var client = await listener.AcceptTcpClientAsync();
                    _ = Task.Run(() => Serve(client, db));
                }
            });
            return ((IPEndPoint)listener.LocalEndpoint).Port;
        }

        private static void Serve(TcpClient client, SqliteConnection db)
        {
            using var stream = client.GetStream();
            while (ReadMessage(stream, out var type) is { } message)
            {
                var reply = new MemoryStream();
                var writer = new BinaryWriter(reply);
                if (type == 0x12) // PRELOGIN: VERSION, then ENCRYPTION = not supported
                    writer.Write(new byte[] { 0x00, 0, 11, 0, 6, 0x01, 0, 17, 0, 1, 0xFF, 16, 0, 0, 0, 0, 0, 0x02 });
                else if (type == 0x10) // LOGIN7: collation ENVCHANGE, LOGINACK, DONE
                {
                    // The login packet is never read, so any user name or password is accepted,
                    // whereas SQL Server checks the credentials and answers a failed login with an
                    // error.
                    writer.Write(new byte[] { 0xE3, 8, 0, 7, 5 });
                    writer.Write(Collation);
                    writer.Write(new byte[] { 0, 0xAD, 18, 0, 1, 0x74, 0, 0, 4, 4 });
                    writer.Write(Encoding.Unicode.GetBytes("Stub"));
                    writer.Write(new byte[] { 16, 0, 0, 0 });
                    WriteDone(writer, 0);
                }
                else if (type == 0x01) // SQL batch: ALL_HEADERS, then the text
                {
                    var headers = BitConverter.ToInt32(message, 0);
                    Query(writer, db, Encoding.Unicode.GetString(message, headers, message.Length - headers), new());
                }
                else if (type == 0x03) // RPC sp_executesql: statement, declarations, then the values
                {
                    // The procedure named or numbered in the request is skipped without being
                    // checked, so every RPC is run as an sp_executesql call, whereas SQL Server
                    // runs whichever procedure the request names.
                    var values = ReadParameters(message, BitConverter.ToInt32(message, 0) + 6);
                    Query(writer, db, (string)values[0].Value, values.Skip(2).ToList());
                }
                WriteMessage(stream, reply.ToArray());
            }
        }

        private static List<KeyValuePair<string, object>> ReadParameters(byte[] message, int at)
        {
            var parameters = new List<KeyValuePair<string, object>>();
            while (at < message.Length)
            {
                var name = Encoding.Unicode.GetString(message, at + 1, message[at] * 2);
                at += 1 + message[at] * 2 + 1;
                var type = message[at++];
                object value;
                if (type == 0xE7) // NVARCHAR: max length, collation, byte length, UTF-16
                {
                    int length = BitConverter.ToUInt16(message, at + 7);
                    value = Encoding.Unicode.GetString(message, at + 9, length);
                    at += 9 + length;
                }
                else // INTN 0x26: max length, length, little-endian int
                {
                    value = BitConverter.ToInt32(message, at + 2);
                    at += 2 + message[at + 1];
                }
                parameters.Add(new(name, value));
            }
            return parameters;
        }

        // Writes the result as NVARCHAR columns: COLMETADATA, ROWs, DONE.
        private static void Query(BinaryWriter writer, SqliteConnection db, string sql, List<KeyValuePair<string, object>> parameters)
        {
            lock (db)
            {
                // Statements run on SQLite, so they follow SQLite's syntax and typing rather than
                // T-SQL's: SQL Server would reject SQLite-only syntax and would accept T-SQL that
                // fails here.
                using var command = db.CreateCommand();
                command.CommandText = sql;
                foreach (var (name, value) in parameters)
                    command.Parameters.AddWithValue(name, value);
                using var reader = command.ExecuteReader();
                writer.Write((byte)0x81);
                writer.Write((ushort)reader.FieldCount);
                for (var i = 0; i < reader.FieldCount; i++)
                {
                    writer.Write(new byte[] { 0, 0, 0, 0, 1, 0, 0xE7, 0x40, 0x1F });
                    writer.Write(Collation);
                    writer.Write((byte)reader.GetName(i).Length);
                    writer.Write(Encoding.Unicode.GetBytes(reader.GetName(i)));
                }
                var rows = 0;
                while (reader.Read())
                {
                    rows++;
                    writer.Write((byte)0xD1);
                    for (var i = 0; i < reader.FieldCount; i++)
                    {
                        if (reader.IsDBNull(i))
                        {
                            writer.Write((ushort)0xFFFF);
                            continue;
                        }
                        var text = Encoding.Unicode.GetBytes(reader.GetString(i));
                        writer.Write((ushort)text.Length);
                        writer.Write(text);
                    }
                }
                WriteDone(writer, rows);
            }
        }

        private static void WriteDone(BinaryWriter writer, long rows)
        {
            writer.Write(new byte[] { 0xFD, 0x10, 0, 0xC1, 0 });
            writer.Write(rows);
        }

        private static byte[] ReadMessage(Stream stream, out byte type)
        {
            var message = new MemoryStream();
            var header = new byte[8];
            type = 0;
            do
            {
                if (stream.ReadAtLeast(header, 8, false) < 8)
                    return null;
                type = header[0];
                var body = new byte[(header[2] << 8 | header[3]) - 8];
                stream.ReadExactly(body);
                message.Write(body);
            } while ((header[1] & 1) == 0);
            return message.ToArray();
        }

        // Replies are type 0x04, in packets of at most 4096 bytes; the last has status 0x01.
        private static void WriteMessage(Stream stream, byte[] data)
        {
            var at = 0;
            do
            {
                var length = Math.Min(4088, data.Length - at);
                var last = at + length == data.Length;
                stream.Write(new byte[] { 4, (byte)(last ? 1 : 0), (byte)((length + 8) >> 8), (byte)(length + 8), 0, 0, 1, 0 });
                stream.Write(data, at, length);
                at += length;
            } while (at < data.Length);
        }
    }
}
