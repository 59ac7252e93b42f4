using System;
using System.Data;
using System.Drawing;
using System.IO;
using System.Collections.Generic;
using DataBase;

namespace Informant.DataProvider.System.Dict
{
    /// <summary>
    /// Maps file extensions to icon ids and loads the icon images stored in the treenodeimagedict
    /// table.
    /// </summary>
    public class TreeNodeImageDictProvider
    {
        internal TreeNodeImageDictProvider()
		{

		}

        /// <summary>
        /// <para>获取图像列表</para>
        /// </summary>
        public List<Image> GetImages()
        {
            List<Image> ImageList=new List<Image>();
            DataTable dt= DBHelper.DataTable("select * from treenodeimagedict");
            Image image =null;
            MemoryStream ms = null;
            foreach (DataRow dr in dt.Rows)
            {
                // The stream is not disposed because Image.FromStream needs it open for the
                // lifetime of the returned image.
                ms=new MemoryStream((byte[])dr["Image"]);
                image =Image.FromStream(ms);
                ImageList.Add(image);
            }
            return ImageList;
        }

        //根据名称获取图像ID
        public int GetTreeNodeImageIDByName(string imageName)
        {
            // Single quotes are doubled so a name containing one stays inside the SQL string
            // literal.
            string safeName = imageName == null ? null : imageName.Replace("'", "''");
            string sql=string.Format("select id from treenodeimagedict where token='{0}'",safeName);
            // If no row matches, ExecuteScalar yields null and Convert.ToInt32 turns that into 0.
            return Convert.ToInt32(DBHelper.ExecuteScalar(sql));
        }

        //根据文件文件名称返回图像ID
        public int GetImageIDByExtension(string extension)
        {
            string imageName=null;
            // Matching is case-insensitive and expects the extension without a leading dot, so
            // ".doc" falls to the default.
            switch (extension.ToLower())
            {
                case "cll":
                case "myc":
                    imageName = "CELL表格";
                    break;
                case "doc":
                    imageName = "WORD文档";
                    break;
                case "bmp":
                    imageName = "BMP文件";
                    break;
                case "jpg":
                case "jpeg":
                    imageName = "JPG文件";
                    break;
                case "wmf":
                    imageName = "WMF文件";
                    break;
                case "pdf":
                    imageName = "PDF文件";
                    break;
                case "htm":
                case "html":
                    imageName = "HTML文件";
                    break;
                case "txt":
                    imageName = "文本文件";
                    break;
                // Any unlisted extension shares the generic user-document icon.
                default:
                    imageName = "用户文档";
                    break;
            }
            return GetTreeNodeImageIDByName(imageName);
        }
    }
}
