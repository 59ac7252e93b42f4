/*
 * Turns one dbinfo row into an object, decoding the Picture bytes into an Image and copying the
 * other columns as they are. DBID, Name, Picture and ProjectTemplate must be present, and a null
 * Picture or ProjectTemplate makes the cast throw. Key and Code are optional and stay null when
 * their column is null.
 */
using System.Data;
using System.IO;

namespace Informant.DataProvider.System
{
    public class DBInfo
    {
        string m_DBID;
        string m_Name;
        global::System.Drawing.Image m_Logo;
        byte[] m_ProjectTemplate;
        byte[] m_Key;
        byte[] m_Code;

        public static DBInfo FromDataRow(DataRow row)
        {
            DBInfo ret = new DBInfo();
            ret.DBID = row["DBID"].ToString();
            ret.Name = row["Name"].ToString();
            // Image.FromStream needs its stream for the life of the image, and this MemoryStream
            // is not disposed here. Bytes that do not form an image make FromStream throw.
            ret.Logo = global::System.Drawing.Image.FromStream(new MemoryStream((byte[])row["Picture"]));
            ret.ProjectTemplate = (byte[])row["ProjectTemplate"];
            // Both optional columns are tested first, because casting DBNull to byte[] would
            // throw.
            if (!row.IsNull("Key"))
            {
                ret.Key = (byte[])row["Key"];
            }
            if (!row.IsNull("Code"))
            {
                ret.Code = (byte[])row["Code"];
            }
            return ret;
        }
        public string DBID
        {
            get { return m_DBID; }
            set { m_DBID = value; }
        }
        public string Name
        {
            get { return m_Name; }
            set { m_Name = value; }
        }
        public global::System.Drawing.Image Logo
        {
            get { return m_Logo; }
            set { m_Logo = value; }
        }
        public byte[] ProjectTemplate
        {
            get { return m_ProjectTemplate; }
            set { m_ProjectTemplate = value; }
        }
        public byte[] Key
        {
            get { return m_Key; }
            set { m_Key = value; }
        }
        public byte[] Code
        {
            get { return m_Code; }
            set { m_Code = value; }
        }
    }
}
