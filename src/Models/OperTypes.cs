/*
 * Enumerates four operation kinds plus None, which is the zero default value.
 */
namespace com.rentalia.Modules.ExprCRM.Models
{
    public enum OperTypes
    {
        None = 0,
        //新增
        AddNew = 1,
        //修改
        Edit = 2,
        //删除
        Remove = 3,
        //查询
        Query = 4,
    }

}
