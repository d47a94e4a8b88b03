/*
 * Wraps one token string in an object with a single property.
 */
namespace Dinghy.Models
{
    public class RegisterToken
    {
        public string Token { get; set; }
    }
}
