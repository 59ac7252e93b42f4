using System.Data;
using System.Drawing;
using System.IO;

namespace Informant.DataProvider.System
{
    /// <summary>
    /// In-memory copy of the dbinfo row, including the logo image and the project template bytes.
    /// </summary>
    public class DBInfo
    {
        private string m_DBID;

        public string DBID
        {
            get
            {
                return m_DBID;
            }
            set
            {
                m_DBID = value;
            }
        }
        private string m_Name;

        public string Name
        {
            get
            {
                return m_Name;
            }
            set
            {
                m_Name = value;
            }
        }
        private Image m_Logo;

        public Image Logo
        {
            get
            {
                return m_Logo;
            }
            set
            {
                m_Logo = value;
            }
        }
        /// <summary>
        /// Raw file content written out as a new project database by DataBase.NewProject.
        /// </summary>
        private byte[] m_ProjectTemplate;

        public byte[] ProjectTemplate
        {
            get
            {
                return m_ProjectTemplate;
            }
            set
            {
                m_ProjectTemplate = value;
            }
        }
        private byte[] m_Key;

        public byte[] Key
        {
            get
            {
                return m_Key;
            }
            set
            {
                m_Key = value;
            }
        }
        private byte[] m_Code;

        public byte[] Code
        {
            get
            {
                return m_Code;
            }
            set
            {
                m_Code = value;
            }
        }

        /// <summary>
        /// Picture and ProjectTemplate are read without a null check, so a null in either column
        /// throws. Key and Code are optional and stay null when empty.
        /// </summary>
        public static DBInfo FromDataRow(DataRow row)
        {
            DBInfo dbinfo = new DBInfo();

            dbinfo.DBID = row["DBID"].ToString();
            dbinfo.Name = row["Name"].ToString();
            // The memory stream stays open for the image's lifetime because Image.FromStream may
            // read from it lazily.
            dbinfo.Logo = Image.FromStream(new MemoryStream((byte[])row["Picture"]));
            dbinfo.ProjectTemplate = (byte[])row["ProjectTemplate"];

            if (!row.IsNull("Key"))
            {
                dbinfo.Key = (byte[])row["Key"];
            }

            if (!row.IsNull("Code"))
            {
                dbinfo.Code = (byte[])row["Code"];
            }
            return dbinfo;
        }
    }
}
