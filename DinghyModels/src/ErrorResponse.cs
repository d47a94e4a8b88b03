/*
 * Public fields carry an error message and whether the failure was only partial.
 */
namespace Dinghy.Models
{
    public class ErrorResponse
    {
        public string ErrorMessage;
        public bool IsPartiallyError;
    }
}
