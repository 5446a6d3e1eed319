// SQL Server 的替身（stand-in，不是 SQL Server）：在 127.0.0.1 上讲 Mono SqlClient 用到的那部分 TDS，
// 把每条语句交给 SQLite（Mono.Data.Sqlite）。用法：mono sqlServerStub.exe <SQLite文件> <建表脚本> <端口>
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Mono.Data.Sqlite;

class sqlServerStub
{
    static string connStr;

    static void Main(string[] args)
    {
        bool isNew = !File.Exists(args[0]);
        connStr = "Data Source=" + args[0];
        if (isNew)
        {
            //第一次：按建表脚本建库
            using (SqliteConnection conn = new SqliteConnection(connStr))
            {
                conn.Open();
                new SqliteCommand(File.ReadAllText(args[1]), conn).ExecuteNonQuery();
            }
        }
        TcpListener listener = new TcpListener(IPAddress.Loopback, int.Parse(args[2]));
        listener.Start();
        while (true)
        {
            TcpClient client = listener.AcceptTcpClient();
            new Thread(() => serve(client)).Start();
        }
    }

    //一个连接：读完整的消息，按类型回答，每个回答是一个 0x04 包
    static void serve(TcpClient client)
    {
        using (client)
        using (SqliteConnection conn = new SqliteConnection(connStr))
        {
            conn.Open();
            Stream ns = client.GetStream();
            byte type;
            byte[] body;
            while ((body = readMessage(ns, out type)) != null)
            {
                MemoryStream ms = new MemoryStream();
                BinaryWriter w = new BinaryWriter(ms);
                if (type == 0x12)
                {
                    //PRELOGIN：VERSION 和 ENCRYPTION(0x02 不支持加密)
                    w.Write(new byte[] { 0, 0, 11, 0, 6, 1, 0, 17, 0, 1, 0xFF, 15, 0, 0, 0, 0, 0, 2 });
                }
                else if (type == 0x10)
                {
                    //LOGIN7：LOGINACK，然后 DONE
                    byte[] name = Encoding.Unicode.GetBytes("sqlite");
                    // LOGINACK is sent for every LOGIN7 without checking the user name or
                    // password, unlike SQL Server, which rejects bad credentials.
                    w.Write((byte)0xAD);
                    w.Write((ushort)(10 + name.Length));
                    w.Write(new byte[] { 1, 0x74, 0, 0, 4, (byte)(name.Length / 2) });
                    w.Write(name);
                    w.Write(new byte[] { 15, 0, 0, 0 });
                    done(w, 0, 0);
                }
                else if (type == 0x01)
                {
                    int headers = BitConverter.ToInt32(body, 0);
                    string sql = Encoding.Unicode.GetString(body, headers, body.Length - headers);
                    // Only a leading "select top N" is rewritten to SQLite's LIMIT; other T-SQL
                    // goes to SQLite unchanged and fails there, unlike SQL Server.
                    sql = Regex.Replace(sql, @"^\s*select\s+top\s+(\d+)\s+(.*)$", "select $2 limit $1",
                        RegexOptions.IgnoreCase | RegexOptions.Singleline);
                    try
                    {
                        execute(w, new SqliteCommand(sql, conn));
                    }
                    catch (Exception ex)
                    {
                        //ERROR，然后 DONE(0x02 出错)
                        ms.SetLength(0);
                        byte[] msg = Encoding.Unicode.GetBytes(ex.Message);
                        w.Write((byte)0xAA);
                        w.Write((ushort)(msg.Length + 14));
                        // Every error is sent as number 50000, severity 16, whatever its cause,
                        // unlike SQL Server's specific error numbers.
                        w.Write(50000);
                        w.Write(new byte[] { 1, 16 });
                        w.Write((ushort)(msg.Length / 2));
                        w.Write(msg);
                        w.Write(new byte[] { 0, 0, 0, 0, 0, 0 });
                        done(w, 2, 0);
                    }
                }
                else
                {
                    // Other message types, such as RPC requests or attention, get no reply here,
                    // unlike SQL Server, which answers them.
                    continue;
                }
                byte[] reply = ms.ToArray();
                ns.Write(new byte[] { 4, 1, (byte)((reply.Length + 8) >> 8), (byte)(reply.Length + 8), 0, 0, 1, 0 }, 0, 8);
                ns.Write(reply, 0, reply.Length);
            }
        }
    }

    //执行语句：有列就回 COLMETADATA、ROW 和 DONE，没有就回带行数的 DONE
    static void execute(BinaryWriter w, SqliteCommand cmd)
    {
        using (SqliteDataReader r = cmd.ExecuteReader())
        {
            if (r.FieldCount == 0)
            {
                done(w, 0x10, r.RecordsAffected);
                return;
            }
            w.Write((byte)0x81);
            w.Write((ushort)r.FieldCount);
            // Every column is described as NVARCHAR(8000), and each value is sent as text, so
            // clients read strings where SQL Server returns typed values.
            for (int i = 0; i < r.FieldCount; i++)
            {
                //user type 0，flags 1，NVARCHAR(8000)，排序规则 SQL_Latin1_General_CP1_CI_AS
                w.Write(new byte[] { 0, 0, 0, 0, 1, 0, 0xE7, 0x40, 0x1F, 0x09, 0x04, 0xD0, 0, 0x34 });
                w.Write((byte)r.GetName(i).Length);
                w.Write(Encoding.Unicode.GetBytes(r.GetName(i)));
            }
            int rows = 0;
            for (; r.Read(); rows++)
            {
                w.Write((byte)0xD1);
                for (int i = 0; i < r.FieldCount; i++)
                {
                    if (r.IsDBNull(i))
                    {
                        w.Write((ushort)0xFFFF);
                        continue;
                    }
                    byte[] value = Encoding.Unicode.GetBytes(Convert.ToString(r.GetValue(i)));
                    w.Write((ushort)value.Length);
                    w.Write(value);
                }
            }
            done(w, 0x10, rows);
        }
    }

    static void done(BinaryWriter w, ushort status, long count)
    {
        w.Write((byte)0xFD);
        w.Write(status);
        w.Write((ushort)0);
        w.Write(count);
    }

    //读一条消息：一个或几个包，直到状态 0x01 的那个
    static byte[] readMessage(Stream s, out byte type)
    {
        MemoryStream body = new MemoryStream();
        byte[] head = new byte[8];
        type = 0;
        do
        {
            if (!readFull(s, head))
            {
                return null;
            }
            byte[] part = new byte[(head[2] << 8 | head[3]) - 8];
            if (!readFull(s, part))
            {
                return null;
            }
            body.Write(part, 0, part.Length);
        } while ((head[1] & 1) == 0);
        type = head[0];
        return body.ToArray();
    }

    static bool readFull(Stream s, byte[] buf)
    {
        for (int got = 0, n; got < buf.Length; got += n)
        {
            if ((n = s.Read(buf, got, buf.Length - got)) <= 0)
            {
                return false;
            }
        }
        return true;
    }
}
