/*
 * Supplies the file tree's icons from treenodeimagedict. GetImages decodes every stored image. The
 * ID lookups map an icon token, or a file extension through a fixed table of tokens, to its row
 * ID. All queries use the shared system DBHelper.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;

namespace Informant.DataProvider.System.Dict
{
    /// <summary>
    /// 文件树图标字典的提供类
    /// </summary>
    public class TreeNodeImageDictProvider
    {
        
        /// <summary>
        ///  内部构造函数，保证提供者只能由Master类构造
        /// </summary>
        internal TreeNodeImageDictProvider()
        { 
        }
        /// <summary>
        /// 取得树节点使用的所有图标列表
        /// </summary>
        /// <returns></returns>
        public List<Image> GetImages() { 
            List<Image> images=new List<Image>();
            DataTable dtimgs = DataBase.DBHelper.DataTable("select * from treenodeimagedict");
            Image img = null;
            MemoryStream ms = null;
            foreach (DataRow dr in dtimgs.Rows) {
                // Each image keeps its own MemoryStream open, since Image.FromStream needs the
                // stream for the image's lifetime; images come back in the order the query returns
                // rows.
                ms = new MemoryStream((byte[])dr["Image"]);
                img = Image.FromStream(ms);
                images.Add(img);
            }
            return images;
        }
        /// <summary>
        /// 取得图片编号
        /// </summary>
        /// <param name="imageName"></param>
        /// <returns></returns>
        public int GetTreeNodeImageIDByName(string imageName)
        {
            string sql = string.Format("select id from treenodeimagedict where token='{0}'", (imageName ?? string.Empty).Replace("'", "''"));
            // A token with no row gives 0 when the scalar comes back null.
            return Convert.ToInt32(DataBase.DBHelper.ExecuteScalar(sql));
        }
        /// <summary>
        /// 取得对应的文件类型编号
        /// </summary>
        /// <param name="extension"></param>
        /// <returns></returns>
        public int GetImageIDByExtension(string extension)
        {
            string imageName = null;
            // The extension is expected without its dot and is lower-cased first. JPG and jpeg
            // share one token, .jpg falls to the default token, and a null extension throws.
            switch (extension.ToLower()){
                case "cll":
                case "myc":
                    imageName = "CELL表格";break;
                case "doc":
                    imageName = "WORD文档";break;
                case "bmp":
                    imageName = "BMP文件"; break;
                case "jpg":
                case "jpeg":
                    imageName = "JPG文件"; break;
                case "wmf":
                    imageName = "WMF文件"; break;
                case "pdf":
                    imageName = "PDF文件"; break;
                case "htm":
                case "html":
                    imageName = "HTML文件"; break;
                case "txt":
                    imageName = "文本文件"; break;
                default:
                    imageName = "用户文档"; break;
            }
            return GetTreeNodeImageIDByName(imageName);
        }
    }
}
