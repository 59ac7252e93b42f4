using System.Data;

namespace Informant.DataProvider.Project
{
    //导入对象之前发生
    public delegate void BeforeImportHandler(DataTable dtObject, DataTable dtRawObject);
}
