using System;
using System.Text;
using System.Data;

namespace Informant.DataProvider.System
{
    /// <summary>
    /// Reads and updates the single row of the dbinfo table in the system database.
    /// </summary>
    public class DBInfoProvider
    {
        private DBInfo m_DBInfo;
        internal DBInfoProvider()
        {

        }

        /// <summary>
        /// Loaded on first access and then kept, so later changes to the table, including
        /// UpdateDBInfo, are not seen through this property.
        /// </summary>
        public DBInfo DBInfo
        {
            get
            {
                if (m_DBInfo == null)
                {
                    m_DBInfo = GetDBInfo();
                }
                return m_DBInfo;
            }
        }

        private DBInfo GetDBInfo()
        {
            string strSql = "select * from dbinfo";
            DataTable dtDBInfo = DataBase.DBHelper.DataTable(strSql);
            // Takes the first row and throws when the table is empty.
            return DBInfo.FromDataRow(dtDBInfo.Rows[0]);
        }

        /// <summary>
        /// Expects three dash-separated parts, each a ushort. Bad input is swallowed by the empty
        /// catch and nothing is written.
        /// </summary>
        public void UpdateDBInfo(string value)
        {
            string strSql = "select * from dbinfo";
            DataTable dtDBInfo = DataBase.DBHelper.DataTable(strSql);
            try
            {
                string[] szRegCode = value.Split(new char[] { '-' });
                byte[] Code = new byte[6];

                // Each part becomes two bytes in the machine's byte order. On little-endian,
                // "1-2-3" gives 01 00 02 00 03 00.
                for (int i = 0; i < 3; i++)
                {
                    // Parts after the third are ignored; fewer than three throws and nothing is
                    // saved.
                    ushort num = ushort.Parse(szRegCode[i]);
                    byte[] bytes = BitConverter.GetBytes(num);

                    Code[i * 2] = bytes[0];
                    Code[i * 2 + 1] = bytes[1];
                }

                dtDBInfo.Rows[0]["Code"] = Code;
                // Writes the edited row back with the same select that loaded it.
                DataBase.DBHelper.Update(dtDBInfo, strSql);
            }
            catch
            {
            
            }
        }
    }
}
