/*
 * Declares an internal provider class and a public info class, both with no members.
 */
using CNBUILDER.DA;

namespace Informant.DataProvider.Project.Dict
{
    class FileTypeDictProvider
    {
    }

    public class FileTypeInfo
    {
    }
}
