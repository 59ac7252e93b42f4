namespace Informant.DataProvider
{
    /// <summary>
    /// 树节点类型。
    /// </summary>
    public enum TreeNodeTypeEnum
    {
        /// <summary>
        /// 文档。
        /// </summary>
        File = 3
    }
}
