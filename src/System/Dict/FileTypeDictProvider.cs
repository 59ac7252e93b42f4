/*
 * Looks up file types, either by id, returning the whole row as FileTypeDictInfo, or by extension,
 * returning only the id. Both query the database on every call with no caching.
 */
using System;
using System.Data;

namespace Informant.DataProvider.System.Dict
{
    public class FileTypeDictProvider
    {
        internal FileTypeDictProvider()
        { }
        public FileTypeDictInfo GetFileType(int id)
        {
            string sql = string.Format("select * from filetypedict where id={0}", id);
            DataTable dt = DataBase.DBHelper.DataTable(sql);
            if (dt.Rows.Count > 0)
            {
                return Parser.ParseFromDataRow<FileTypeDictInfo>(dt.Rows[0]);
            }
            else
            {
                return null;
            }
        }
        public int GetFileTypeIDByExtension(string extension)
        {
            // Both sides are upper-cased, so DOC and doc match the same row. A null extension
            // throws at ToUpper before any query is sent.
            string sql = string.Format("select id from filetypedict where upper(extension)='{0}'", Parser.PrepareParamater(extension.ToUpper()));
            int ret = 0;
            object o = DataBase.DBHelper.ExecuteScalar(sql);
            if (o != null)
            {
                // No match, or an id that does not parse, leaves ret at 0, so 0 doubles as not
                // found.
                int.TryParse(o.ToString(), out ret);
            }
            return ret;
        }
    }
}
