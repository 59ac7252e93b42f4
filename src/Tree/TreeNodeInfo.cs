/*
 * Holds one folder tree node as a plain set of independently settable fields, with no checks
 * between them. ToString writes only the ID, tree, parent, order, type, image, name, template,
 * object and path fields as "Key=value;" pairs, so BHSet, NodeTag, Memo, the three Cat IDs and
 * Is50300 never appear in that text.
 */
using System.Text;

namespace Informant.DataProvider.Tree
{
    /// <summary>
    /// 文件夹节点基本结构类
    /// </summary>
    public class TreeNodeInfo
    {

        private int m_ID;

        public int ID
        {
            get { return m_ID; }
            set { m_ID = value; }
        }

        private int m_TreeID;

        public int TreeID
        {
            get { return m_TreeID; }
            set { m_TreeID = value; }
        }

        private int m_ParentID;

        public int ParentID
        {
            get { return m_ParentID; }
            set { m_ParentID = value; }
        }

        private int m_SeqNO;

        public int SeqNO
        {
            get { return m_SeqNO; }
            set { m_SeqNO = value; }
        }

        private int m_TreeNodeTypeID;

        public int TreeNodeTypeID
        {
            get { return m_TreeNodeTypeID; }
            set { m_TreeNodeTypeID = value; }
        }

        private int m_ImageID;

        public int ImageID
        {
            get { return m_ImageID; }
            set { m_ImageID = value; }
        }

        private string m_NodeName;

        public string NodeName
        {
            get { return m_NodeName; }
            set { m_NodeName = value; }
        }

        private string m_BHSet;

        public string BHSet
        {
            get { return m_BHSet; }
            set { m_BHSet = value; }
        }

        private string m_TemplateUniqueID;

        public string TemplateUniqueID
        {
            get { return m_TemplateUniqueID; }
            set { m_TemplateUniqueID = value; }
        }

        private int m_TemplateID;

        public int TemplateID
        {
            get { return m_TemplateID; }
            set { m_TemplateID = value; }
        }
        
        private int m_ObjectID;

        public int ObjectID
        {
            get { return m_ObjectID; }
            set { m_ObjectID = value; }
        }

        private string m_Path;

        public string Path
        {
            get { return m_Path; }
            set { m_Path = value; }
        }
        private string m_NodeTag;

        public string NodeTag
        {
            get { return m_NodeTag; }
            set { m_NodeTag = value; }
        }


        private string m_Memo;

        public string Memo
        {
            get { return m_Memo; }
            set { m_Memo = value; }
        }
     
        private int m_Cat1ID;

        public int Cat1ID
        {
            get { return m_Cat1ID; }
            set { m_Cat1ID = value; }
        }

        private int m_Cat2ID;

        public int Cat2ID
        {
            get { return m_Cat2ID; }
            set { m_Cat2ID = value; }
        }

        /// <summary>
        /// The explicit zero matches the default every other int field already gets, so a new node
        /// starts with all IDs at 0, all strings null and Is50300 false.
        /// </summary>
        private int m_Cat3ID = 0;

        public int Cat3ID
        {
            get { return m_Cat3ID; }
            set { m_Cat3ID = value; }
        }

        private bool m_Is50300;
      
        public bool Is50300
        {
            get { return m_Is50300; }
            set { m_Is50300 = value; }
        }
        
        /// <summary>
        /// Builds the text by appending one "Key=value;" pair per field in a fixed order, each
        /// ending in a semicolon, the last one included. For example, ID 5, TreeID 1, ParentID 0,
        /// SeqNO 2 and a null NodeName give "ID=5;TreeID=1;ParentID=0;SeqNO=2;…NodeName=;…",
        /// because StringBuilder appends nothing for a null string.
        /// </summary>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("ID=").Append(ID).Append(";");
            sb.Append("TreeID=").Append(TreeID).Append(";");
            sb.Append("ParentID=").Append(ParentID).Append(";");
            sb.Append("SeqNO=").Append(SeqNO).Append(";");
            sb.Append("TreeNodeTypeID=").Append(TreeNodeTypeID).Append(";");
            sb.Append("ImageID=").Append(ImageID).Append(";");
            sb.Append("NodeName=").Append(NodeName).Append(";");
            sb.Append("TemplateUniqueID=").Append(TemplateUniqueID).Append(";");
            sb.Append("TemplateID=").Append(TemplateID).Append(";");
            sb.Append("ObjectID=").Append(ObjectID).Append(";");
            // Path comes last, so the text always ends with "Path=…;" even when Path is null.
            sb.Append("Path=").Append(Path).Append(";");
            return sb.ToString();
        }
    }
}
