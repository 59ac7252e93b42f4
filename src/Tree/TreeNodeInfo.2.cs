using System.Text;

namespace Informant.DataProvider.Tree
{
    /// <summary>
    /// One node of a tree: its place under ParentID and SeqNO, and what it refers to by template
    /// and object ids.
    /// </summary>
    public class TreeNodeInfo
    {
        private int m_ID;
        public int ID
        {
            get
            {
                return m_ID;
            }
            set
            {
                m_ID = value;
            }
        }

        private int m_TreeID;
        public int TreeID
        {
            get
            {
                return m_TreeID;
            }
            set
            {
                m_TreeID = value;
            }
        }

        /// <summary>
        /// The id of the parent node in the same tree.
        /// </summary>
        private int m_ParentID;
        public int ParentID
        {
            get
            {
                return m_ParentID;
            }
            set
            {
                m_ParentID = value;
            }
        }

        /// <summary>
        /// Position of the node among the children of the same parent.
        /// </summary>
        private int m_SeqNO;
        public int SeqNO
        {
            get
            {
                return m_SeqNO;
            }
            set
            {
                m_SeqNO = value;
            }
        }

        /// <summary>
        /// An id from treenodetypedict, as resolved by GetTreeNodeTypeIDByName.
        /// </summary>
        private int m_TreeNodeTypeID;
        public int TreeNodeTypeID
        {
            get
            {
                return m_TreeNodeTypeID;
            }
            set
            {
                m_TreeNodeTypeID = value;
            }
        }

        private int m_ImageID;
        public int ImageID
        {
            get
            {
                return m_ImageID;
            }
            set
            {
                m_ImageID = value;
            }
        }

        private string m_NodeName;
        public string NodeName
        {
            get
            {
                return m_NodeName;
            }
            set
            {
                m_NodeName = value;
            }
        }

        /// <summary>
        /// The key used in templatedict, kept alongside the numeric TemplateID.
        /// </summary>
        private string m_TemplateUniqueID;
        public string TemplateUniqueID
        {
            get
            {
                return m_TemplateUniqueID;
            }
            set
            {
                m_TemplateUniqueID = value;
            }
        }

        private int m_TemplateID;
        public int TemplateID
        {
            get
            {
                return m_TemplateID;
            }
            set
            {
                m_TemplateID = value;
            }
        }

        private int m_ObjectID;
        public int ObjectID
        {
            get
            {
                return m_ObjectID;
            }
            set
            {
                m_ObjectID = value;
            }
        }

        private string m_Path;
        public string Path
        {
            get
            {
                return m_Path;
            }
            set
            {
                m_Path = value;
            }
        }

        private string m_NodeTag;

        public string NodeTag
        {
            get
            {
                return m_NodeTag;
            }
            set
            {
                m_NodeTag = value;
            }
        }

        /// <summary>
        /// Refers to an id in cat1dict, like the matching field on TemplateDataInfo.
        /// </summary>
        private int m_Cat1ID;

        public int Cat1ID
        {
            get
            {
                return m_Cat1ID;
            }
            set
            {
                m_Cat1ID = value;
            }
        }

        private int m_Cat2ID;

        public int Cat2ID
        {
            get
            {
                return m_Cat2ID;
            }
            set
            {
                m_Cat2ID = value;
            }
        }

        private int m_Cat3ID;

        public int Cat3ID
        {
            get
            {
                return m_Cat3ID;
            }
            set
            {
                m_Cat3ID = value;
            }
        }

        /// <summary>
        /// A semicolon-separated key=value list of the identity fields, for example
        /// "ID=3;TreeID=1;ParentID=0;...". NodeTag and the category ids are left out.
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
            sb.Append("Path=").Append(Path).Append(";");

            return sb.ToString();
        }
    }
}
