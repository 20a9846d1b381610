/*
 * Declares an empty module class with no members.
 */
namespace com.rentalia.Modules.ExprCRM
{
    public class ExprCRMModule
    {
    }
}
