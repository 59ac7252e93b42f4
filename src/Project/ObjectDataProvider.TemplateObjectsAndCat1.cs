/*
 * Inserts an object row built from template data inside the caller's transaction, stamps the
 * project's last-modify time, and returns the new object; it also lists part-summary objects for a
 * first-level category. The insert finds its new row by comparing the largest ID before and after
 * the update.
 */
using System;
using System.Data;

namespace Informant.DataProvider.Project
{
	public partial class ObjectDataProvider
	{				
		public ObjectDataInfo InsertObject(Template.TemplateDataInfo templateData, bool IsPartSummary, int userID, CNBUILDER.DA.MYDBTransaction trans)
		{
			// Read before the insert so a larger ID afterwards identifies the new row.
			int maxID = this.GetMaxID(trans);          //检查ID最大值

			// The condition (1=0) returns no rows but keeps the object table's columns, so NewRow
			// matches the schema and Update only inserts.
			string sql = "select * from object where (1=0)";
			DataTable dt = this.DBHelper.DataTable(sql, trans);
			 DateTime time = DateTime.Now;
			DataRow newRow = dt.NewRow();
			newRow["Name"] = templateData.Name;
			newRow["Serial"] = templateData.Serial;
			newRow["ObjectTypeID"] = templateData.ObjectTypeID;
			newRow["FileTypeID"] = templateData.FileTypeID;
			newRow["CategoryID"] = templateData.CategoryID;
			newRow["Cat1ID"] = templateData.Cat1ID;
			newRow["Cat2ID"] = templateData.Cat2ID;
			newRow["Cat3ID"] = templateData.Cat3ID;
			newRow["LastModifyDate"] = time;
			newRow["CreateDate"] = time;
			newRow["UserID"] = userID;
            newRow["ObjectStatusID"] = 0x2;
			newRow["Data"] = templateData.Data;
			newRow["Inc"] = templateData.Inc;
			newRow["IsPartSummary"] = IsPartSummary;
			dt.Rows.Add(newRow);
			this.DBHelper.Update(dt, sql, trans);


			sql = "select * from project";
			//更新项目的最后修改时间
			dt = this.DBHelper.DataTable(sql, trans);
			// The project timestamp is changed only when exactly one project row exists.
			if (dt.Rows.Count == 1)
			{
				newRow = dt.Rows[0];
				newRow["LastModifyDate"] = time;
				this.DBHelper.Update(dt, sql, trans);
			}

			//获取新建的文档
			int max1 = this.GetMaxID(trans);

			// If the largest ID did not grow, null is returned instead of an existing object.
			if (max1 > maxID)
			{
				return this.GetObjectDataInfoByID(max1, trans);
			}
			return null;
		}

        public DataTable GetCat1Items(int cat1id)
        {
            // Matches objects linked to tree 1 with a null path, whose cat1id is 0 or the given
            // value; this query runs without a transaction.
            return this.DBHelper.DataTable(string.Format("select a.* from object a,treenode b where a.id=b.objectid and b.treeid=1 and a.IsPartSummary=1 and (a.cat1id=0 or a.cat1id={0}) and b.path isnull",cat1id));
        }
	}
}
