using System;
using System.Data;

namespace Informant.DataProvider.Project
{
	/// <summary>
	/// Data access for the object table; every query runs through DBHelper, which must be set
	/// before any method is called.
	/// </summary>
	public class ObjectDataProvider
	{				
		internal ObjectDataProvider()
		{			
		}

		private CNBUILDER.DA.DBHelper m_DB;
		internal CNBUILDER.DA.DBHelper DBHelper
		{
			get{ return m_DB; }
			set{ m_DB = value; }
		}

		public DataTable GetObjectList()
		{
			return this.DBHelper.DataTable("select * from object");
		}

		/// <summary>
		/// Rows changed strictly after the given time, compared as text in the format yyyy-MM-dd
		/// HH:mm:ss, so fractions of a second are dropped from the bound.
		/// </summary>
		public DataTable GetObjectListByLastModifyDate(DateTime modifiyDate)
		{
			string sql = string.Format("select * from object where lastmodifydate>'{0}'", modifiyDate.ToString("yyyy-MM-dd HH:mm:ss"));
			DataTable dt = this.DBHelper.DataTable(sql);
			return dt;
		}
        
		public ObjectDataInfo GetObjectDataInfoByID(int id)
		{
			string sql = string.Format("select * from object where id={0}",id);
			DataTable dt = this.DBHelper.DataTable(sql);			
			if (dt.Rows.Count > 0)
			{
				return Parser.ParseFromDataRow<ObjectDataInfo>(dt.Rows[0]);
			}
			return null;
		}

		public ObjectDataInfo GetObjectDataInfoByID(int id, CNBUILDER.DA.MYDBTransaction trans)
		{
			string sql = string.Format("select * from object where id={0}", id);
			DataTable dt = this.DBHelper.DataTable(sql,trans);
			if (dt.Rows.Count > 0)
			{
				return Parser.ParseFromDataRow<ObjectDataInfo>(dt.Rows[0]);
			}
			return null;
		}

		/// <summary>
		/// Inserts a document built from a template with status 0x2, touches the project's
		/// LastModifyDate, and returns the new row, or null if max(rowid) did not grow.
		/// </summary>
		public ObjectDataInfo InsertObject(Template.TemplateDataInfo templateData, bool IsPartSummary, int userID, CNBUILDER.DA.MYDBTransaction trans)
		{
			// Taken before the insert so a higher max(rowid) afterwards marks the newly added row.
			int maxID = this.GetMaxID(trans);          //检查ID最大值

			// The (1=0) filter gives an empty table that carries only the object schema, ready for
			// one new row.
			string sql = "select * from object where (1=0)";
			DataTable dt = this.DBHelper.DataTable(sql, trans);
			 // One timestamp serves CreateDate, LastModifyDate and the project's LastModifyDate,
			 // so all three match.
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
			// The project row is touched only when exactly one exists; with none or several, only
			// the document is written.
			if (dt.Rows.Count == 1)
			{
				newRow = dt.Rows[0];
				newRow["LastModifyDate"] = time;
				this.DBHelper.Update(dt, sql, trans);
			}

			//获取新建的文档
			int max1 = this.GetMaxID(trans);

			// The new rowid is then read back as the object id, so this relies on id and rowid
			// having the same value.
			if (max1 > maxID)
			{
				return this.GetObjectDataInfoByID(max1, trans);
			}
			return null;
		}

		/// <summary>
		/// Returns 0 for an empty table, where max() yields DBNull.
		/// </summary>
		private int GetMaxID(CNBUILDER.DA.MYDBTransaction trans)
		{
			string sql = "select max(rowid) from object";
			object value = this.DBHelper.ExecuteScalar(sql, trans);
			if (value == null || value is DBNull)
			{
				return 0;
			}
			else
			{
				return Convert.ToInt32(value);
			}
		}

		/// <summary>
		/// Replaces a document's content and stamps it and the project with the same time; throws
		/// unless exactly one row has the id.
		/// </summary>
		public bool SaveObjectData(int objID, byte[] data)
		{
			string sql = string.Format("select * from object where id={0}", objID);
			DataTable dt = this.DBHelper.DataTable(sql);
			if(dt.Rows.Count == 1)
			{
				DateTime time = DateTime.Now;
				DataRow row1 = dt.Rows[0];
				row1["Data"] = data;
				row1["LastModifyDate"] = time;
				this.DBHelper.Update(dt, sql);

				//更新项目的最后修改时间
				sql = "select * from project";
				dt = this.DBHelper.DataTable(sql);
				if (dt.Rows.Count == 1)
				{
					row1 = dt.Rows[0];
					row1["LastModifyDate"] = time;
					this.DBHelper.Update(dt, sql);
				}

				return true;
			}
			else
			{
				throw new Exception("文档不存在！ObjID=" + objID.ToString());
			}
			
		}

        /// <summary>
        /// Replaces only the Inc content; unlike SaveObjectData it changes neither date.
        /// </summary>
        public bool SaveIncData(int objID, byte[] data)
        {
            string sql = string.Format("select * from object where id={0}", objID);
            DataTable dt = this.DBHelper.DataTable(sql);
            if (dt.Rows.Count == 1)
            {
                DataRow row = dt.Rows[0];
                row["Inc"] = data;
                this.DBHelper.Update(dt, sql);
                return true;
            }
            else
            {
                throw new Exception("文档不存在！ObjID=" + objID.ToString());
            }
        }

        /// <summary>
        /// Same steps as the template overload, but the status is copied from objData instead of
        /// fixed at 0x2.
        /// </summary>
        public ObjectDataInfo InsertObject(ObjectDataInfo objData, bool IsPartSummary, int userID, CNBUILDER.DA.MYDBTransaction trans)
        {
            int maxID = this.GetMaxID(trans);          //检查ID最大值

            string sql = "select * from object where (1=0)";
            DataTable dt = this.DBHelper.DataTable(sql, trans);
            DateTime time = DateTime.Now;
            DataRow newRow = dt.NewRow();
            newRow["Name"] = objData.Name;
            newRow["Serial"] = objData.Serial;
            newRow["ObjectTypeID"] = objData.ObjectTypeID;
            newRow["FileTypeID"] = objData.FileTypeID;
            newRow["CategoryID"] = objData.CategoryID;
            newRow["Cat1ID"] = objData.Cat1ID;
            newRow["Cat2ID"] = objData.Cat2ID;
            newRow["Cat3ID"] = objData.Cat3ID;
            newRow["LastModifyDate"] = time;
            newRow["CreateDate"] = time;
            newRow["UserID"] = userID;
            newRow["ObjectStatusID"] = objData.ObjectStatusID;
            newRow["Data"] = objData.Data;
            newRow["Inc"] = objData.Inc;
            newRow["IsPartSummary"] = IsPartSummary;
            dt.Rows.Add(newRow);
            this.DBHelper.Update(dt, sql, trans);


            sql = "select * from project";
            //更新项目的最后修改时间
            dt = this.DBHelper.DataTable(sql, trans);
            if (dt.Rows.Count == 1)
            {
                newRow = dt.Rows[0];
                newRow["LastModifyDate"] = time;
                this.DBHelper.Update(dt, sql, trans);
            }

            //获取新建的文档
            int max1 = this.GetMaxID(trans);

            if (max1 > maxID)
            {
                return this.GetObjectDataInfoByID(max1, trans);
            }
            return null;
        }

        public DataTable GetObjectsByCategoryID(int categoryid)
        {
            return this.DBHelper.DataTable(string.Format("select * from object where categoryid={0}", categoryid));
        }

        /// <summary>
        /// Distinct values, so a category whose objects have no level-3 id gives a single null or
        /// zero row.
        /// </summary>
        public DataTable GetAllCat3ID(int categoryid)
        {
            return this.DBHelper.DataTable(string.Format("select distinct cat3id from object where categoryid={0}", categoryid));
        }

        public DataTable GetCat3IDsByCat1ID(int categoryid,int cat1id)
        {
            return this.DBHelper.DataTable(string.Format("select distinct cat3id from object where categoryid={0} and cat1id={1}",categoryid,cat1id));
        }

		public DataTable GetCat3IDsByCat2ID(int categoryid, int cat2id)
		{
			return this.DBHelper.DataTable(string.Format("select distinct cat3id from object where categoryid={0} and cat2id={1}", categoryid, cat2id));
		}

        public DataTable GetAllCat2ID(int categoryid)
        {
            return this.DBHelper.DataTable(string.Format("select distinct cat2id from object where categoryid={0}", categoryid));
        }

        public DataTable GetCat2IDsByCat1ID(int categoryid,int cat1id)
        {
            return this.DBHelper.DataTable(string.Format("select distinct cat2id from object where categoryid={0} and cat1id={1}",categoryid,cat1id));
        }

        public DataTable GetAllCat1ID(int categoryid)
        {
            return this.DBHelper.DataTable(string.Format("select distinct cat1id from object where categoryid={0}",categoryid));
        }

        //获取三级分类下的概要单元格，只获取树上的节点
        public DataTable GetCat3Items(string templateuniqueid,int templateid, int categoryid)
        {
            // Top-level nodes of tree 1 (null path) of node type 3 for the given template; ifnull
            // makes a null cat3id count as 0 and excludes it.
            return this.DBHelper.DataTable(string.Format("select * from object where IsPartSummary=1 and categoryid={0} and id in (select objectid from treenode where treeid=1 and path isnull and templateuniqueid='{1}' and templateid={2} and treenodetypeid=3) and ifnull(cat3id,0)>0",
                categoryid,Parser.PrepareParamater(templateuniqueid),templateid));
        }

		//获取三级分类下的概要单元格，只获取树上的节点
		public DataTable GetCat3Items(int categoryid, int cat3id)
		{
			// The join yields one row per matching tree node, so an object linked to several
			// top-level nodes appears more than once.
			return this.DBHelper.DataTable(string.Format("select a.* from object a,treenode b where a.id=b.objectid and a.IsPartSummary=1 and a.categoryid={0} and a.cat3id={1} and b.treeid=1 and b.path isnull",
				categoryid, cat3id));
		}

		public DataTable GetCat2Items(int categoryid, int cat2id)
		{
			return this.DBHelper.DataTable(string.Format("select a.* from object a,treenode b where a.id=b.objectid and a.IsPartSummary=1 and a.categoryid={0} and a.cat2id={1} and b.treeid=1 and b.path isnull",
				categoryid, cat2id));
		}

        public DataTable GetCat1Items(int cat1id)
        {
            // Objects with cat1id 0 are included with those of the given level-1 id.
            return this.DBHelper.DataTable(string.Format("select a.* from object a,treenode b where a.id=b.objectid and b.treeid=1 and a.IsPartSummary=1 and (a.cat1id=0 or a.cat1id={0}) and b.path isnull",cat1id));
        }

		public DataTable GetAllPartSummaryCells()
		{
			return this.DBHelper.DataTable("select a.* from object a,treenode b where a.id=b.objectid and b.treeid=1 and a.IsPartSummary=1 and b.path isnull");
		}

		/// <summary>
		/// count(*) never returns null, so the conversion always has a number.
		/// </summary>
		public int GetCount()
		{
			string sql = "select count(*) from object";
			object value = this.DBHelper.ExecuteScalar(sql);
			return Convert.ToInt32(value);
		}
	}
}
