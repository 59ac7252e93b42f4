/*
 * Copies an existing tree node into a node that can also hold child nodes, so a tree can be built
 * in memory. The constructor copies every base property.
 */
using System.Collections.Generic;

namespace Informant.DataProvider.Project
{
    public class TNodeInfo : DataProvider.Tree.TreeNodeInfo
    {
        public TNodeInfo(DataProvider.Tree.TreeNodeInfo nodeInfo)
        {
            BHSet = nodeInfo.BHSet;
            Cat1ID = nodeInfo.Cat1ID;
            Cat2ID = nodeInfo.Cat2ID;
            Cat3ID = nodeInfo.Cat3ID;
            ID = nodeInfo.ID;
            ImageID = nodeInfo.ImageID;
            Is50300 = nodeInfo.Is50300;
            Memo = nodeInfo.Memo;
            NodeName = nodeInfo.NodeName;
            NodeTag = nodeInfo.NodeTag;
            ObjectID = nodeInfo.ObjectID;
            ParentID = nodeInfo.ParentID;
            Path = nodeInfo.Path;
            SeqNO = nodeInfo.SeqNO;
            TemplateID = nodeInfo.TemplateID;
            TemplateUniqueID = nodeInfo.TemplateUniqueID;
            TreeID = nodeInfo.TreeID;
            TreeNodeTypeID = nodeInfo.TreeNodeTypeID;
        }

        /// <summary>
        /// The list is created with the object and the property has no setter, so Nodes is never
        /// null and children are added to this same list in place.
        /// </summary>
        private List<TNodeInfo> m_Nodes = new List<TNodeInfo>();
        public List<TNodeInfo> Nodes
        {
            get { return m_Nodes; }
        }
    }
}
