// Part of the stand-in SQL Server: writes the TDS tokens of a server's answer.
using System.IO;
using System.Text;

namespace SqlServer
{
    /// <summary>
    /// Builds the tokens of one answer (little-endian, strings in UCS-2)
    /// </summary>
    public class TdsTokenWriter : BinaryWriter
    {
        #region 常量
        /// <summary>DONE token</summary>
        public const byte Done = 0xFD;
        /// <summary>DONEPROC token</summary>
        public const byte DoneProc = 0xFE;
        /// <summary>DONEINPROC token</summary>
        public const byte DoneInProc = 0xFF;
        /// <summary>DONE status: more results follow</summary>
        public const ushort DoneMore = 0x01;
        /// <summary>DONE status: error</summary>
        public const ushort DoneError = 0x02;
        /// <summary>DONE status: the row count is valid</summary>
        public const ushort DoneCount = 0x10;
        /// <summary>DONE status: attention acknowledged</summary>
        public const ushort DoneAttention = 0x20;
        /// <summary>CurCmd of a SELECT</summary>
        public const ushort SelectCommand = 0xC1;
        /// <summary>Collation: Latin1_General, LCID 0x0409, sort id 52</summary>
        public static readonly byte[] Collation = new byte[] { 0x09, 0x04, 0xD0, 0x00, 0x34 };
        #endregion

        /// <summary>
        /// Writes into a new memory stream
        /// </summary>
        public TdsTokenWriter() : base(new MemoryStream(), Encoding.Unicode)
        {
        }

        /// <summary>
        /// The tokens written so far
        /// </summary>
        public byte[] ToArray()
        {
            return ((MemoryStream)BaseStream).ToArray();
        }

        #region 字符串
        /// <summary>
        /// B_VARCHAR: length in characters (byte), then UCS-2
        /// </summary>
        public void WriteBVarChar(string value)
        {
            Write((byte)value.Length);
            Write(Encoding.Unicode.GetBytes(value));
        }

        /// <summary>
        /// US_VARCHAR: length in characters (USHORT), then UCS-2
        /// </summary>
        public void WriteUsVarChar(string value)
        {
            Write((ushort)value.Length);
            Write(Encoding.Unicode.GetBytes(value));
        }
        #endregion

        #region 令牌
        /// <summary>
        /// DONE, DONEPROC or DONEINPROC
        /// </summary>
        public void WriteDone(byte token, ushort status, ushort currentCommand, long rowCount)
        {
            Write(token);
            Write(status);
            Write(currentCommand);
            Write(rowCount);
        }

        /// <summary>
        /// ERROR of class 16, which the client throws as SqlException
        /// </summary>
        public void WriteError(string message)
        {
            TdsTokenWriter body = new TdsTokenWriter();
            body.Write(50000);
            body.Write((byte)1);
            body.Write((byte)16);
            body.WriteUsVarChar(message);
            body.WriteBVarChar("SqlServer");
            body.WriteBVarChar("");
            body.Write(1);
            WriteToken(0xAA, body);
        }

        /// <summary>
        /// ENVCHANGE; each value is given with its own length prefix
        /// </summary>
        public void WriteEnvChange(byte type, byte[] newValue, byte[] oldValue)
        {
            TdsTokenWriter body = new TdsTokenWriter();
            body.Write(type);
            body.Write(newValue);
            body.Write(oldValue);
            WriteToken(0xE3, body);
        }

        /// <summary>
        /// A token with a USHORT length before its body
        /// </summary>
        public void WriteToken(byte token, TdsTokenWriter body)
        {
            byte[] bytes = body.ToArray();
            Write(token);
            Write((ushort)bytes.Length);
            Write(bytes);
        }
        #endregion
    }
}
