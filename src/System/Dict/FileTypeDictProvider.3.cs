using System;
using System.Data;

namespace Informant.DataProvider.System.Dict
{
    /// <summary>
    /// Lookups against the filetypedict table in the system database.
    /// </summary>
    public class FileTypeDictProvider
    {
        internal FileTypeDictProvider()
        {
        }

        public FileTypeDictInfo GetFileType(int id)
        {
            string strSql = string.Format("select * from filetypedict where id={0}", id);
            DataTable dtRows = DataBase.DBHelper.DataTable(strSql);
            if (dtRows.Rows.Count > 0)
            {
                return Parser.ParseFromDataRow<FileTypeDictInfo>(dtRows.Rows[0]);
            }

            return null;
        }

        /// <summary>
        /// The extension is upper-cased before the comparison, so matching ignores case. A null
        /// extension throws.
        /// </summary>
        public int GetFileTypeIDByExtension(string extension)
        {
            string strSql = string.Format("select id from filetypedict where upper(extension)='{0}'", Parser.PrepareParamater(extension.ToUpper()));
            
            int fileTypeID = 0;
            // ExecuteScalar yields the first column of the first row; no row leaves the id at 0.
            object id = DataBase.DBHelper.ExecuteScalar(strSql);
            if (id != null)
            {
                int.TryParse(id.ToString(), out fileTypeID);
            }

            return fileTypeID;
        }
    }
}
