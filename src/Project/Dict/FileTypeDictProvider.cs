/*
 * Declares an internal provider class and a public info class, both with no members.
 */
using CNBUILDER.DA;

namespace Informant.DataProvider.Project.Dict
{
    partial class FileTypeDictProvider
    {
    }

    public partial class FileTypeInfo
    {
    }
}
